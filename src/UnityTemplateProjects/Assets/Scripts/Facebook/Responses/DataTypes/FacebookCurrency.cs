/*
 * Newtonsoft.Json models for a Facebook currency reply: a wrapper under "currency" holding the
 * offset, USD exchange rates and the user currency string.
 */
using MideRel.Facebook.DataTypes.Json;

using Newtonsoft.Json;

namespace PirateKings.Facebook.Responses.DataTypes
{
	public class FacebookCurrencyResponse
	{
		[JsonProperty(PropertyName = "currency")]
		public FacebookCurrency Currency { get; set; }
	}

	public class FacebookCurrency
	{
		[JsonProperty(PropertyName = "currency_offset")]
		public int CurrencyOffset { get; set; }
		[JsonProperty(PropertyName = "usd_exchange")]
		public float UsdExchange { get; set; }
		[JsonProperty(PropertyName = "usd_exchange_inverse")]
		public float UsdExchangeInverse { get; set; }
		[JsonProperty(PropertyName = "user_currency")]
		public string UserCurrency { get; set; }
	}
}
