namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public enum FacebookSdkCallFailReason
    {
        None,
        SdkIsNotInitialized,
        LoginCanceled,
        LoginResultIsInvalid,
        CriticalPermissionNotGranted,
        FriendsPermissionAlreadyGranted,
        FriendsPermissionWasNotGranted,
        ResponseIsInvalid,
        ErrorParsingFacebookResponse,
        FailToPurchaseItem,
        UserCanceledPurchase
    }
}
