/*
 * Request to spin the bet wheel with a multiplier, an expected result and a campaign type.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    class SpinWheelRequest : BasePlayerRequest
    {
        /// <summary>
        /// Callers may pass this constant as expectedResult; the constructor stores whatever it
        /// gets and never substitutes this value itself.
        /// </summary>
        public const int DEFAULT_EXPECTED_RESULT = -1;

        public int ExpectedResult;
        public int Multiplier;
        public BetWheelCampaignType Campaign;

        public SpinWheelRequest(int multiplier, string secretKey, string sessionToken, string businessToken, int expectedResult, BetWheelCampaignType campaign) : base(secretKey, sessionToken, businessToken)
        {
            this.Multiplier = multiplier;
            this.ExpectedResult = expectedResult;
            this.Campaign = campaign;
        }
    }
}
