/*
 * Base for popup payloads, holding how a popup behaves when one already exists, which dark
 * background it asks for, and whether it is an FX popup. The constructors chain from fewest to
 * most arguments, each filling the next default: DontShowNew, then PopupBackground, then not FX.
 * The popup name is not a constructor argument and is set afterwards through SetPopupName.
 */
using PirateKings.GUI.Darkbackground;

namespace PirateKings.Framework.DataTypes
{
    public abstract class PopupData
    {
        private PopupNamesType _popupName;

        /// <summary>
        /// Subclasses with a parameterless constructor, such as the promo popup, end up with all
        /// the defaults from here.
        /// </summary>
        protected PopupData() : this(PopupExistsBehaviour.DontShowNew)
        {
        }

        protected PopupData(PopupExistsBehaviour existsBehaviour)
            : this(existsBehaviour, StrangeUguiDarkBackgrounds.BackgroundType.PopupBackground)
        {
        }

        protected PopupData(PopupExistsBehaviour existsBehaviour, StrangeUguiDarkBackgrounds.BackgroundType background)
            : this(existsBehaviour, background, false)
        {
        }

        protected PopupData(PopupExistsBehaviour existsBehaviour,
            StrangeUguiDarkBackgrounds.BackgroundType background,
            bool isFxPopup)
        {
            PopupExistsBehaviour = existsBehaviour;
            RequestedBackground = background;
            // Always starts false; callers must set it after construction to skip waiting for the
            // previous background to hide.
            DontWaitForPreviousBackgroundHide = false;
            IsFxPopup = isFxPopup;
        }

        /// <summary>
        /// Until this is called, PopupName returns the enum's default value.
        /// </summary>
        public void SetPopupName(PopupNamesType popupName)
        {
            _popupName = popupName;
        }

        public PopupNamesType PopupName
        {
            get
            {
                return _popupName;
            }
        }

        public PopupExistsBehaviour PopupExistsBehaviour
        {
            get; 
            // Only subclasses can change the exists behaviour after construction, while the
            // background and flags below are public-settable.
            protected set;
        }
        
        public StrangeUguiDarkBackgrounds.BackgroundType RequestedBackground
        {
            get; 
            set;
        }

        public bool DontWaitForPreviousBackgroundHide
        {
            get; 
            set;
        }

        public bool IsFxPopup
        {
            get;
            set;
        }
    }
}
