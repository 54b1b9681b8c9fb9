/*
 * Unity component that, in Awake, creates a ClaimGiftsTopBarContentContext for itself and starts
 * it.
 */
using strange.extensions.context.impl;

namespace PirateKings.Assets.Scripts.Framework.Contexts.Views
{
    public class ClaimGiftsTopBarContentContextView : ContextView
    {
        public ClaimGiftsTopBarContentContextView()
        {
        }

        private void Awake()
        {
            context = new ClaimGiftsTopBarContentContext(this);
            context.Start();
        }
    }
}
