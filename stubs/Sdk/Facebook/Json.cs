// Replacement for the Facebook SDK's MiniJSON: JSON to dictionaries, lists and values and back (through Newtonsoft.Json).
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try
			{
				return ToValue(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		private static object ToValue(JToken token)
		{
			if (token is JObject obj)
				return obj.Properties().ToDictionary(p => p.Name, p => ToValue(p.Value));
			if (token is JArray array)
				return array.Select(ToValue).ToList();
			return ((JValue)token).Value;
		}
	}
}
