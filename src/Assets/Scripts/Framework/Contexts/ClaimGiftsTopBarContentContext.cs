/*
 * Context for the claim-gifts top bar that applies the base bindings first and then binds the
 * gifting feature as enabled.
 */
using PirateKings.Framework;
using PirateKings.Framework.BinderHelpers;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Contexts
{
	public class ClaimGiftsTopBarContentContext : BaseMvcsContext
	{
		public ClaimGiftsTopBarContentContext(MonoBehaviour view)
			: base(view, true)
		{
		}

		protected override void MapBindings()
		{
		    base.MapBindings();

            // Binding
		    GiftingBinderHelper.BindGiftingFeature(this, true);
		}
	}
}
