namespace Assets.Scripts.Web_Service.ServerObjects
{
    public enum PromoPopupTriggerType
    {
        Intro
    }
}
