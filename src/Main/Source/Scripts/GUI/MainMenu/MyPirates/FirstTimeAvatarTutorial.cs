/*
 * Shows a first-time avatar popup and, once it closes, guides the player to a buy button.
 * StartFirstAvatarTutorial stores the button's click event, hooks BuyAction onto it, opens the
 * popup with OnPopupClosed as its callback and reports the user's owned avatars to analytics.
 * OnPopupClosed covers the screen with the input-blocking image, registers a handler on the
 * Android close-popup event and schedules the hand-click animation. A click on the buy button runs
 * BuyAction, which undoes each of these steps and destroys the tutorial object.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.GUI.Popups;
using UnityEngine;
using UnityEngine.UI;
using MideRel;
using MideRel.Extensions;

namespace PirateKings.GUI.MainMenu.MyPirates
{
    public class FirstTimeAvatarTutorial : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private Image _inputBlockImage;
        #endregion

        #region Const
        private const float ANIMATION_REPEAT_TIME = 3f;
        #endregion

        #region Members
        private Vector3 _handAnimationPosition;
        /// <summary>
        /// Kept so that BuyAction can remove itself from the same event it was added to.
        /// </summary>
        private UnityEngine.UI.Button.ButtonClickedEvent _buyButtonAction;
        #endregion
        
        #region Public Methods
        public void StartFirstAvatarTutorial (Vector3 handPosition, UnityEngine.UI.Button.ButtonClickedEvent buyButtonAction)
        {
            _buyButtonAction = buyButtonAction;
            _buyButtonAction.AddListener (BuyAction);
            _handAnimationPosition = handPosition;
            // The blocker stays hidden while the popup is open; only OnPopupClosed turns it on.
            _inputBlockImage.gameObject.SetActive (false);
            FirstTimeAvatarPayload firstTimeAvatarPayload = new FirstTimeAvatarPayload (OnPopupClosed);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFirstTimeAvatarPopup (firstTimeAvatarPayload);
            AddDefaultAvatarsToAvatarsCollected ();
        }

        /// <summary>
        /// Collects the ids of inventory avatars whose BelongsToUser is set; an inventory with none
        /// of them sends an empty list.
        /// </summary>
        public void AddDefaultAvatarsToAvatarsCollected ()
        {
            System.Collections.Generic.List<string> List = new System.Collections.Generic.List<string> ();

            foreach (PirateAvatar avatar in JellyServiceLocator.PirateAvatarsInventory)
            {
                if (avatar.BelongsToUser)
                {
                    List.Add (avatar.Id);
                }
            }

            AnalyticsManager.UpdateAvatarsCollected (List);
        }
        #endregion

        #region Private Methods
        private void BuyAction ()
        {
            AndroidInput.OnClosePopup -= DoNothing;
            _inputBlockImage.gameObject.SetActive (false);
            TutorialAssets.Instance.StopButtonClickAnimationNoFadeInFadeOut ();
            _buyButtonAction.RemoveListener (BuyAction);
            // Stops any Invoke calls still pending on this component before the object is
            // destroyed.
            base.CancelInvoke ();
            Destroy (gameObject);
        }

        private void OnPopupClosed ()
        {
            AndroidInput.OnClosePopup += DoNothing;
            _inputBlockImage.gameObject.SetActive (true);
            // Sizes the blocker to Screen.width by Screen.height so it spans the screen.
            _inputBlockImage.rectTransform.sizeDelta = new Vector2 (Screen.width, Screen.height);
            // Passes a delay of 0 and a repeat of ANIMATION_REPEAT_TIME, which is 3.
            this.InvokeMethodRepeating (PlayHandAnimation, 0, ANIMATION_REPEAT_TIME);
        }

        /// <summary>
        /// Handler for the Android close-popup event while the blocker is up; it only returns true.
        /// </summary>
        private bool DoNothing ()
        {
            return true;
        }

        private void PlayHandAnimation ()
        {
            TutorialAssets.Instance.PlayHandClickAnimationAtPosition (
                TutorialAssets.HandAnimations.ClickToOpenMap,
                _handAnimationPosition,
                true);
        }
        #endregion

        #region Properties
        private AndroidInputManager AndroidInput => JellyServiceLocator.AndroidInput;
        #endregion
    }
}
