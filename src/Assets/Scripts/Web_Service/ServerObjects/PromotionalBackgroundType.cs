namespace Assets.Scripts.Web_Service.ServerObjects
{
    public enum PromotionalBackgroundType
    {
        Black,
        Gray,
        Transparent
    }
}
