namespace Assets.Scripts.Web_Service.ServerObjects
{
    public enum PromoPopupSerialNumberType
    {
        PopupA,
        PopupB
    }
}
