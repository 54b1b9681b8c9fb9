using System;
using UnityEngine;

namespace PirateKings.Input
{
    public interface IInputManager
    {
        /// <summary>
        /// Triggered when a swipe has been made. Direction argument is in a normalized format.
        /// Second and 3rd follow [down, right] decimal of a percent format i.e. 0.01f = 1% = 10dp
        /// </summary>
        event Action<SwipeDirection, float, float> OnSwipe;

        /// <summary>
        /// Triggered when the input mode has been changed.
        /// Up to a caller to ignore where required.
        /// </summary>
        event Action<InputMode> OnInputChange;

        /// <summary>
        /// Called when the modal state has been changed
        /// </summary>
        event Action<bool> OnModalChange;

        /// <summary>
        /// Changes the input mode which will allow a transition between
        /// GUI and gameworld inputs which is useful for entering GUIs for example.
        /// This change request is defined by the provided enableLock parameter.
        /// </summary>
        /// <param name="inputMode"> Input mode such as GUI etc.</param>
        /// <param name="enableLock">Whether the request to change this state can be done now or later. See IInputManager</param>
        void SetInputMode(InputMode inputMode, bool enableLock);

        /// <summary>
        /// Sets the cached input mode back to its default state.
        /// </summary>
        void ClearInputLock();

        /// <summary>
        /// Sets the provided gameobjects as current modal objects.
        /// The provided GameObjects will be accepted as inputs
        /// and any other object that existed pre setting will not recieve inputs.
        /// These modals will contribute to an array and can be removed by individually
        /// or by calling ClearModals()
        /// The difference is that gameobjects that do not have Transforms attached should be
        /// handled within the active ugui class.
        /// </summary>
        /// <param name="gameObjects">List of gameobjects with Transform components attached to it</param>
        void SetModal(params GameObject[] gameObjects);

        void SetRecursiveModal(params GameObject[] modal);

        /// <summary>
        /// Adds a current game object to modal states
        /// </summary>
        /// <param name="gameObject">New object with a transform attached</param>
        void AddToModal(GameObject gameObject);

        /// <summary>
        /// Sets the currently acceptable gameplay object back to the default state
        /// </summary>
        void ClearModal();
    }
}
