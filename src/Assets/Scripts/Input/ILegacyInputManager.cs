using System;
using UnityEngine;

namespace PirateKings.Input
{
    public interface ILegacyInputManager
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
        /// Returns the current input state of the app.
        /// </summary>
        InputMode CurrentInputMode { get; }


        /// <summary>
        /// Ignores all update method so can safely prevent input from being recieved.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Locks the current input mode.
        /// Further attempts to change the input mode are assigned to a queue. So the
        /// latest change to occur once locks are removed will become the current input mode.
        /// When all locks are removed so is the queue
        /// </summary>
        /// <param name="inputLockRequest">A request of what to lock to</param>
        /// <returns>A returned object that is required to unlock the current InputLock</returns>
        InputLockObject LockInput(InputLockRequest inputLockRequest);

        /// <summary>
        /// Returns an input mode back to the default state where
        /// input is allowed where it was previously before a lock.
        /// </summary>
        /// <param name="inputLockObject">Request to remove the lock, returned from LockInput</param>
        void UnlockInput(InputLockObject inputLockObject);

        /// <summary>
        /// Prints all active input locks .
        /// </summary>
        void PrintInputLock();

        /// <summary>
        /// Sets the provided gameobjects as current modal objects.
        /// The provided GameObjects will be accepted as inputs
        /// and any other object that existed pre setting will not recieve inputs.
        /// These modals will contribute to an array and can be removed by individually
        /// or by calling ClearModals()
        /// The difference is that gameobjects that do not have Transforms attached should be
        /// handled within the active ugui class.
        /// </summary>
        /// <param name="isUguiModal">Flag as to whether the inputted modals should be set for gui use</param>
        /// <param name="modal">List of gameobjects with Transform components attached to it</param>
        void SetModal(bool isUguiModal, params GameObject[] modal);

        /// <summary>
        /// Sets the provided gameobjects as current modal objects.
        /// The provided GameObjects will be accepted as inputs
        /// and any other object that existed pre setting will not recieve inputs.
        /// These modals will contribute to an array and can be removed by individually
        /// or by calling ClearModals()
        /// </summary>
        /// <param name="modal">List of gameobjects with Transform components attached to it</param>
        void SetModal(params GameObject[] modal);

        /// <summary>
        /// Sets the currently acceptable gameplay object back to the default state
        /// </summary>
        void ClearModal();

        void SetRecursiveModal(params GameObject[] target);

        /// <summary>
        /// Adds a current game object to modal states
        /// </summary>
        /// <param name="newObject">The game object to wrap with a modal</param>
        /// <param name="isUguiModal">Flag indicating whether or not to wrap with GUI in mind</param>
        void AddToModal(GameObject newObject, bool isUguiModal = false);

        /// <summary>
        /// Removes a current modal from modals
        /// </summary>
        /// <param name="newObject">Game object wrapped within modal</param>
        /// <param name="isUguiModal">Flag indicating whether that modal is either a GUI type or non GUI</param>
        void RemoveFromModals(GameObject newObject, bool isUguiModal = false);
    }
}
