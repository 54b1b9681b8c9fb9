/*
 * Request for a slot machine spin, carrying an expected result type and a campaign flag.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class SlotSpinRequest : BasePlayerRequest
    {
        /// <summary>
        /// readonly: only the constructor can set ExpectedResult, while IsSlotCampaign stays
        /// writable afterwards.
        /// </summary>
        public readonly SlotMachineResultType ExpectedResult;
        public bool IsSlotCampaign;

        public SlotSpinRequest(string secretKey, string sessionToken, string businessToken, SlotMachineResultType expectedResult, bool isSlotCampaign) : base(secretKey, sessionToken, businessToken)
        {
            this.ExpectedResult = expectedResult;
            this.IsSlotCampaign = isSlotCampaign;
        }
    }
}
