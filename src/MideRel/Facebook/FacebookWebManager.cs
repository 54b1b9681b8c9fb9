using System;
using Facebook.Unity;
using MideRel.Extensions;
using MideRel.Facebook.DataTypes.SdkCallResults;

namespace MideRel.Facebook
{
    public class FacebookWebManager
    {
        private const string PURCHASE_ACTION = "purchaseitem";

        public void Pay(string product, int quantity, string requestId, int? quantityMin, int? quantityMax, string pricepointId, string testCurrency,
            Action<FacebookSdkPayApiCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, JellyFacebookManager.NOT_INITIALIZED_ERROR);
                return;
            }

            FB.Canvas.Pay(product, PURCHASE_ACTION, quantity, quantityMin, quantityMax, requestId, pricepointId, testCurrency,
                result => successCallback.SafeInvoke(new FacebookSdkPayApiCallResult(result)));
        }
    }
}
