namespace Assets.Scripts.Web_Service.ServerObjects
{
    public enum NavigationIconType
    {
        None,
        PromoPopup
    }
}
