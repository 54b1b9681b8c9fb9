namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public enum PirateAvatarChestOrigin
    {
        Buy,
        WoodenChest,
        PirateCredit,
        Popup,
        Tutorial,
        Support
    }
}
