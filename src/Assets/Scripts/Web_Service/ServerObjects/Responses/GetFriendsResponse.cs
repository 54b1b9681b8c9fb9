/*
 * Response with friends, a timestamp and a status.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetFriendsResponse : BaseServerResponse
    {
        /// <summary>
        /// Status values are numbered explicitly, so each member keeps its integer even if the
        /// members are reordered.
        /// </summary>
        public enum StatusType
        {
            Error = 0,
            OK = 1,
            Up2Date = 2,
            InTransaction = 3
        }

        public SimplePlayer[] Friends;
        public long LastTimeStamp;
        public StatusType Status;
    }
}
