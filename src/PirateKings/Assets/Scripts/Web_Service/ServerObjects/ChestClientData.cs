namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects
{
    public class ChestClientData
    {
        public string NavText;
        public string NavBackgroundImage;
        public string MenuText;
        public string MenuBackgroundImage;
    }
}
