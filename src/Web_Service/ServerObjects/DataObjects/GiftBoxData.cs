namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftBoxData
    {
        public string Id;
        public string ImageURL;

        public override string ToString()
        {
            return string.Format("Id = {0}, ImageURL = {1}", Id, ImageURL);
        }
    }
}
