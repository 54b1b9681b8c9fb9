namespace MideRel.Facebook.DataTypes.Requests
{
    public class FacebookPostToWallRequest
    {
        public string FriendId { get; set; }
        public string ActionName { get; set; }
        public string ActionUrl { get; set; }
        public string Link { get; set; }
        public string LinkName { get; set; }
        public string LinkCaption { get; set; }
        public string LinkDescription { get; set; }
        public string ImageUrl { get; set; }
    }
}
