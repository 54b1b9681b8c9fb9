using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.Requests
{
    public class FacebookOGActionInviteRequest : FacebookAppInviteRequest
    {
        public FacebookOGActionInviteRequest(OGActionType actionType, string objectId, string message, string[] to, string title, string data)
            : base(message, to, title, data)
        {
            ActionType = actionType;
            ObjectId = objectId;
        }

        public OGActionType ActionType { get; private set; }

        public string ObjectId { get; private set; }
    }
}
