/*
 * Response with two promotional popups, A and B; each is marked CanBeNull, so either may be absent
 * and callers must check.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using JetBrains.Annotations;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetPromoPopupsResponse : BaseServerResponse
    {
        [CanBeNull] public PromotionalPopupData PopupA;
        [CanBeNull] public PromotionalPopupData PopupB;
    }
}
