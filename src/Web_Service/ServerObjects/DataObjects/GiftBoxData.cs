namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftBoxData
    {
        public string Id;
        public string ImageURL;
        public string Title;
        public string Description;

        public override string ToString()
        {
            return string.Format("Id = {0}, ImageURL = {1}", Id, ImageURL);
        }
    }
}
