/*
 * Context for game indicators whose bindings consist of the gifting feature, bound with gifting
 * enabled.
 */
using PirateKings.Framework.BinderHelpers;
using UnityEngine;

namespace PirateKings.Framework
{
    public class GameIndicatorsContext : BaseMvcsContext
    {
        public GameIndicatorsContext(MonoBehaviour view)
            : base(view, true)
        {
        }

        protected override void mapBindings()
        {
            GiftingBinderHelper.BindGiftingFeature(this, true);
        }
    }
}
