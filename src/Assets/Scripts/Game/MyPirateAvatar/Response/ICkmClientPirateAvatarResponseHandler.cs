/*
 * Handles server responses that touch pirate avatars: one generic handler for any
 * BaseServerResponse, plus typed handlers for buy, login, steal and wheel-spin responses.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Game.MyPirateAvatar.Response
{
    public interface ICkmClientPirateAvatarResponseHandler
    {
        void HandleGenericResponse(BaseServerResponse baseServerResponse);
        void HandleBuyPirateAvatarResponse(BuyPirateAvatarResponse response);
        void HandleLoginResponse(LoginResponse response);
        void HandleStealResponse(StealResponse response);
        void HandleSpinWheelResponse(SpinWheelResponse spinWheelResponse);
    }
}
