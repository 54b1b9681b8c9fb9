/*
 * Builds, stores and starts a PopupContext in Awake, then runs its start-time initialization in
 * Start.
 */
using PirateKings.Assets.Scripts.Framework.Contexts;
using strange.extensions.context.impl;

namespace PirateKings.Framework.Contexts.Views
{
    public class PopupContextView : ContextView
    {
        public ActionPopupManager ActionPopupManager;

        private PopupContext _context;

        private void Awake()
        {
            _context = new PopupContext(this);
            context = _context;
            _context.Start();
        }

        /// <summary>
        /// Unity calls Start after Awake, so InitializeOnStart runs on a context that is already
        /// started.
        /// </summary>
        private void Start()
        {
            _context.InitializeOnStart();
        }
    }
}
