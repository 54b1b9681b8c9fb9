/*
 * On Awake, builds a PreloginContext around this view, stores it and starts it.
 */
using strange.extensions.context.impl;

namespace PirateKings.Framework.Views
{
    public class PreloginContextView : ContextView
    {
        private void Awake()
        {
            context = new PreloginContext(this);
            context.Start();
        }
    }
}
