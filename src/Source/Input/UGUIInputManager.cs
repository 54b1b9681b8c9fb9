/*
 * Maps the game's input modes and modal requests onto a CustomInputModule found in the scene,
 * turning that module on or off. The module and the EventSystem are looked up once, at
 * construction. CurrentInputMode only records the last mode set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PirateKings.Input
{
    public class UGUIInputManager
    {
        public event Action<SwipeDirection, float, float> OnSwipe; 
        public event Action<InputMode> OnInputChange;
        public event Action<bool> OnModalChange;
        public bool IsLocked { get; protected set; }
        private EventSystem _uguiEventSystem;
        
        public InputMode CurrentInputMode { get; protected set; }
        private CustomInputModule _customInputModule;

        /// <summary>
        /// Needs a CustomInputModule in the scene at construction; if there is none,
        /// FindObjectOfType returns null and SetInputEnabled throws a NullReferenceException.
        /// </summary>
        public UGUIInputManager()
        {
            _uguiEventSystem = GameObject.FindObjectOfType<EventSystem>();
            _customInputModule = GameObject.FindObjectOfType<CustomInputModule>();

            SetInputEnabled(true);
        }

        private void SetInputEnabled(bool isEnabled)
        {
            _customInputModule.IsEnabled = isEnabled;
        }

        /// <summary>
        /// The module stays on for every mode that includes GUI input, UGuiOnly among them, and is
        /// off for None and GameWorldOnly; unknown values throw.
        /// </summary>
        private void HandleInputMode(InputMode inputMode)
        {
            switch (inputMode)
            {
                case InputMode.GuiOnly:
                case InputMode.UGuiOnly:
                case InputMode.All:
                    SetInputEnabled(true);
                    break;

                case InputMode.None:
                case InputMode.GameWorldOnly:
                    SetInputEnabled(false);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("Unknown input mode: " + inputMode);
            }
        }

        public void SetInputMode(InputMode inputMode)
        {
            CurrentInputMode = inputMode;
            HandleInputMode(inputMode);
        }

        /// <summary>
        /// Turns the module back on without changing CurrentInputMode.
        /// </summary>
        public void SetInputModeAll()
        {
            SetInputEnabled(true);
        }

        public void ClearInputLock()
        {
            IsLocked = false;
        }

        /// <summary>
        /// The modal calls pass straight to the module.
        /// </summary>
        public void SetModal(params GameObject[] gameObjects)
        {
            _customInputModule.SetModal(gameObjects);
        }

        public void SetRecursiveModal(params GameObject[] modal)
        {
        }

        public void AddToModal(GameObject modalObejct)
        {
            _customInputModule.AddModal(modalObejct);
        }

        public void RemoveFromModals(GameObject gameObject)
        {
            _customInputModule.RemoveFromModal(gameObject);
        }

        public void ClearModal()
        {
            _customInputModule.ClearModal();
        }
    }
}
