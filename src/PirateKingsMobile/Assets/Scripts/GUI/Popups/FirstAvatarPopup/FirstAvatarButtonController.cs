/*
 * Holds the two avatar choice buttons of the first-avatar popup. The setup methods store an avatar
 * id per side and give the matching button its sprite. The click handlers then raise that side's
 * event with the stored id, so setup must run before a click or the event carries null. Selection
 * state and interactability are passed on to the two FirstAvatarPirateButton components.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups.FirstAvatarPopup
{
    public class FirstAvatarButtonController : MonoBehaviour
    {
        #region Event related fields

        public event Action<String> LeftPirateButtonClick;

        public event Action<String> RightPirateButtonClick;

        #endregion

        #region Prefab configuration fields

        [SerializeField] private FirstAvatarPirateButton _leftPirate;

        [SerializeField] private FirstAvatarPirateButton _rightPirate;

        #endregion

        private String _leftAvatarId;
        private String _rightAvatarId;

        #region Setup methods

        public void SetupLeftButton(String pirateAvatarId, Sprite pirateAvatarSprite)
        {
            _leftAvatarId = pirateAvatarId;
            _leftPirate.Setup(pirateAvatarSprite);
        }

        public void SetupRightButton(String pirateAvatarId, Sprite pirateAvatarSprite)
        {
            _rightAvatarId = pirateAvatarId;
            _rightPirate.Setup(pirateAvatarSprite);
        }

        #endregion

        #region UGUI handlers

        /// <summary>
        /// Passes the id stored by SetupLeftButton, not anything read from the button itself.
        /// </summary>
        public void LeftButtonClickHandler()
        {
            LeftPirateButtonClick.SafeInvoke(_leftAvatarId);
        }

        public void RightButtonClickHandler()
        {
            RightPirateButtonClick.SafeInvoke(_rightAvatarId);
        }

        #endregion

        #region States

        public void SelectLeftButton()
        {
            _leftPirate.SetButtonState(true);
        }

        public void UnselectLeftButton()
        {
            _leftPirate.SetButtonState(false);
        }

        public void SelectRightButton()
        {
            _rightPirate.SetButtonState(true);
        }

        public void UnselectRightButton()
        {
            _rightPirate.SetButtonState(false);
        }

        /// <summary>
        /// Overrides the per-button state set by SelectLeftButton or SelectRightButton: passing
        /// true makes a selected button clickable again, though its pressed images stay active.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            _leftPirate.SetInteractable(interactable);
            _rightPirate.SetInteractable(interactable);
        }

        #endregion
    }
}
