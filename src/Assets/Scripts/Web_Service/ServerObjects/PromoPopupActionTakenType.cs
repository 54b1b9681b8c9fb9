namespace Assets.Scripts.Web_Service.ServerObjects
{
    public enum PromoPopupActionTakenType
    {
        ActionButton,
        CloseButton,
        FriendPermissionsGranted
    }
}
