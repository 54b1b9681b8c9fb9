namespace MideRel.Facebook.DataTypes.Requests
{
    public class FacebookAppInviteRequest
    {
        public FacebookAppInviteRequest(string message, string[] to, string title, string data)
        {
            Message = message;
            To = to;
            Title = title;
            Data = data;
        }

        public string Message { get; private set; }

        public string[] To { get; private set; }

        public string Title { get; private set; }

        public string Data { get; private set; }
    }
}
