/*
 * Request to upgrade a completed island named by index.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class UpgradeCompletedIslandRequest : BasePlayerRequest
    {
        /// <summary>
        /// Because the index is a byte, it can only range from 0 to 255.
        /// </summary>
        public byte islandIndex;

        public UpgradeCompletedIslandRequest(string secretKey, string sessionToken, string businessToken, byte islandIndex) : base(secretKey, sessionToken, businessToken)
        {
            this.islandIndex = islandIndex;
        }
    }
}
