// Stand-in for the Unity engine's serializer, for shipped resource data: JSON reads the fields Unity would serialize.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine.StandIn
{
	internal sealed class SerializedFieldsResolver : DefaultContractResolver
	{
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver() };

		protected override List<MemberInfo> GetSerializableMembers(System.Type objectType)
		{
			var members = new List<MemberInfo>();
			for (System.Type t = objectType; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized));
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}
}
