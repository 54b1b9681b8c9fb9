namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class NavigationIconData
    {
        public NavigationIconType Type;
        public PromotionalIconType PromotionType;
        public string ContentImageURL;
        public bool TimerEnabled;
        public int RemainingTimeInSec;
    }
}
