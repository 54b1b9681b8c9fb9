/*
 * Newtonsoft.Json model for a Facebook login reply: the "authResponse" auth data and the "status"
 * string.
 */
using MideRel.Facebook.DataTypes.Json;

using Newtonsoft.Json;

namespace PirateKings.Facebook.Responses.DataTypes
{
	public class FacebookLoginResponse
	{
		[JsonProperty(PropertyName = "authResponse")]
		public FacebookAuth AuthResponse { get; set; }
		[JsonProperty(PropertyName = "status")]
		public string Status;
	}
}
