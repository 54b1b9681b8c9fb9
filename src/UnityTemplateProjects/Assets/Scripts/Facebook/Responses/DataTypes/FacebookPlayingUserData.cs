/*
 * Newtonsoft.Json model of a Facebook user's profile fields, each bound to its JSON name by
 * JsonProperty. The picture and age range are nested objects, while every other field is a string.
 * FacebookFullUserDataResponse derives from this class.
 */
using MideRel.Facebook.DataTypes.Json;

using Newtonsoft.Json;

namespace PirateKings.Facebook.Responses.DataTypes
{
	public class FacebookPlayingUserData
	{
		[JsonProperty(PropertyName = "id")]
		public string ScopedId { get; set; }
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "birthday")]
		public string Birthday;
        [JsonProperty(PropertyName = "email")]
		public string Email;
        [JsonProperty(PropertyName = "first_name")]
		public string FirstName;
        [JsonProperty(PropertyName = "gender")]
		public string Gender;
        [JsonProperty(PropertyName = "last_name")]
		public string LastName;
		[JsonProperty(PropertyName = "picture")]
		public FacebookPicture PictureData { get; set; }
		[JsonProperty(PropertyName = "location")]
		public string Location;
		[JsonProperty(PropertyName = "age_range")]
		public FacebookAgeRange AgeRangeData;
		[JsonProperty(PropertyName = "third_party_id")]
		public string ThirdPartyId;
		[JsonProperty(PropertyName = "token_for_business")]
		public string BusinessToken;

		/// <summary>
		/// Location, AgeRangeData and BusinessToken are left out, and PictureData appears through
		/// its own ToString.
		/// </summary>
		public override string ToString()
		{
			return string.Format("ID: {0} Name: {1} Birthday: {2} Email: {3} FirstName: {4} LastName: {5} Gender: {6} ThirdPartyId: {7} Picture: {8}", ScopedId, Name, Birthday, Email, FirstName, LastName, Gender, ThirdPartyId, PictureData);
		}
	}
}
