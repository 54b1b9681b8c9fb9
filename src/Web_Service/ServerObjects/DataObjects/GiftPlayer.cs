namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftPlayer
    {
        public string PlayerId;

        public override string ToString()
        {
            return "PlayerId = " + PlayerId;
        }
    }
}
