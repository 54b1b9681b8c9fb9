/*
 * Turns mouse and touch input into OnTouch and OnRelease messages on scene objects and into swipe
 * events, filtered by a list of input locks and an optional modal set. Each frame the helper
 * object's update callback runs OnUpdate. On press it raycasts through the GUI camera first and
 * the main camera second. On release it sends OnRelease if the same object is hit again, and
 * otherwise tries to read the drag as a swipe. LockInput and UnlockInput keep a list whose last
 * entry decides the input mode. SetInputMode turns that mode into three flags that OnUpdate reads,
 * and forwards it to the UGUI manager. The modal calls limit which objects can be touched, and are
 * passed to the UGUI manager when asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MideRel;
using MideRel.Extensions;
using PirateKingsConfigurationEditor;
using MideRel.Utils;

namespace PirateKings.Input
{
    public class LegacyInputManager : IDisposable, ILegacyInputManager 
    {
		// ------------------------------------------
		#region Variables
		// ------------------------------------------
        
        private Vector3 _click;
        /// <summary>
        /// Time.time of the last press; together with the press position above, it decides on
        /// release whether the gesture was quick enough to count as a swipe.
        /// </summary>
        private float _clickTime;
        /// <summary>
        /// Object that got OnTouch on the last press; only this object can get OnRelease, and it is
        /// reset at the end of each handled release.
        /// </summary>
        private GameObject _clickedObject;
        /// <summary>
        /// Master switch set by SetInputMode; when false, OnUpdate ignores presses and releases,
        /// though time-scale handling still runs.
        /// </summary>
        private bool _inputEnabled;
        /// <summary>
        /// Active locks in the order they were taken; the request of the last entry sets the
        /// current input mode and the Android back-button state.
        /// </summary>
        private readonly List<InputLockObject> _lockingQueue = new List<InputLockObject>();
        /// <summary>
        /// When null, every object counts as modal and swipes may fire; otherwise only listed
        /// objects get OnTouch and swipes are suppressed.
        /// </summary>
        private GameObject[] _modalObjects;
        /// <summary>
        /// Set when SetModal gets the same array instance it already holds, or when AddToModal gets
        /// an object already listed; a matching release then calls ClearModal.
        /// </summary>
        private bool _multiClick;
        /// <summary>
        /// When true, pressing the left button sets Time.timeScale to 1.5 and releasing it sets the
        /// scale back to 1.
        /// </summary>
        private bool _timeSpeedEnabled;
        /// <summary>
        /// Allows the press raycast through the tk2d GUI camera.
        /// </summary>
        private bool _guiInputEnabled = true;
        /// <summary>
        /// Allows the main-camera raycast on press and swipe detection on release.
        /// </summary>
        private bool _worldInputEnabled = true;

        #endregion
		// ------------------------------------------
		#region Events
		// ------------------------------------------

        public event Action<SwipeDirection, float, float> OnSwipe;
        /// <summary>
        /// Raised by SetInputMode after the flags are updated, with the new mode.
        /// </summary>
        public event Action<InputMode> OnInputChange;
        /// <summary>
        /// Raised with true when a modal set is set or extended, and with false when it is cleared
        /// or an object is removed.
        /// </summary>
        public event Action<bool> OnModalChange;

        #endregion
		// ------------------------------------------
		#region Properties
		// ------------------------------------------

        public InputMode CurrentInputMode { get; private set; } 

       	/// <summary>
       	/// LockInput and UnlockInput turn the Android back button on or off through this.
       	/// </summary>
       	[Inject]
        public AndroidInputManager AndroidInput { get; set; }

        /// <summary>
        /// Supplies the touch layers and the swipe thresholds read in OnUpdate.
        /// </summary>
        [Inject]
        public PirateKingsClientInputManagerConfiguration Config { get; set; }

        /// <summary>
        /// Receives every mode change, and receives modal changes when they are requested.
        /// </summary>
        [Inject]
        public UGUIInputManager UguiInputManager { get; set; }

        /// <summary>
        /// When false, OnUpdate returns at once, before any time-scale handling.
        /// </summary>
        public bool Enabled { get; set; }

        #endregion
        // ------------------------------------------
		#region Construction 
		// ------------------------------------------

        public LegacyInputManager()
        {
            // Removing the handler before adding it keeps one subscription for this instance even
            // if it was already attached.
            JBMonoHelper.HelperGameObject.OnUpdateFrame -= OnUpdate;
            JBMonoHelper.HelperGameObject.OnUpdateFrame += OnUpdate;

            // Destroyed triggers DestroyManager, which detaches both handlers and clears all
            // events.
            JBMonoHelper.HelperGameObject.Destroyed -= DestroyManager;
            JBMonoHelper.HelperGameObject.Destroyed += DestroyManager;

            Enabled = true;
        }

        #endregion
        // ------------------------------------------
		#region Public Methods
		// ------------------------------------------

        public void PrintInputLock()
        {
            // Logs each active lock as a warning, or logs one warning when no lock is held.
            if ( _lockingQueue.IsNullOrEmpty() )
            {
                Debugger.Log("NO INPUT LOCK", Debugger.LogLevelType.Warn);
            }
            else
            {
                foreach ( var obj in _lockingQueue )
                {
                    Debugger.Log(obj.ToString(), Debugger.LogLevelType.Warn);
                }
            }
        }

        /// <summary>
        /// If the same request instance (compared by reference) is already queued, its existing
        /// lock is returned and its mode is not applied again. Otherwise a new lock is appended and
        /// its mode and back-button setting are applied, so the newest lock wins.
        /// </summary>
        public InputLockObject LockInput(InputLockRequest inputLockRequest)
        {
            foreach (var obj in _lockingQueue)
            {
                if ( ReferenceEquals(obj.InputLockRequest, inputLockRequest) )
                {
                    return obj;
                }
            }
            var inputLockObject = new InputLockObject(inputLockRequest);
            _lockingQueue.Add(inputLockObject);
            SetInputMode(inputLockObject.InputLockRequest.InputMode);

            if (inputLockRequest.LockAndroidBackButton)
            {
                AndroidInput.Disable();
            }
            else
            {
                AndroidInput.Enable();
            }
            return inputLockObject;
        }

        /// <summary>
        /// After removal, the state of whatever lock is now last is applied again, so locks can be
        /// released in any order. Example: lock A (GuiOnly) then lock B (None); unlocking B
        /// restores GuiOnly, while unlocking A first keeps None. With no locks left, the mode
        /// becomes All and the back button is enabled.
        /// </summary>
        public void UnlockInput(InputLockObject inputLockObject)
        {
            if  ( inputLockObject == null ) { return; }
            bool wasRemoved = _lockingQueue.Remove(inputLockObject);
            if ( _lockingQueue.Count == 0 )
            {
                SetInputMode(InputMode.All);
                AndroidInput.Enable();
            }
            else
            {
                var inputLockRequest = _lockingQueue.GetLast().InputLockRequest;
                SetInputMode(inputLockRequest.InputMode);
                if (inputLockRequest.LockAndroidBackButton)
                {
                    AndroidInput.Disable();
                }
                else
                {
                    AndroidInput.Enable();
                }
            }
        }


        /// <summary>
        /// The mode goes to the UGUI manager before the local flags change. None and UGuiOnly both
        /// turn off all legacy input here; the UGUI module stays on for UGuiOnly. An unknown value
        /// throws before OnInputChange is raised.
        /// </summary>
        private void SetInputMode(InputMode toSet)
        {
            UguiInputManager.SetInputMode(toSet);

            CurrentInputMode = toSet;
            switch (toSet)
            {
                case InputMode.None:
                case InputMode.UGuiOnly:
                    _inputEnabled = false;
                    _guiInputEnabled = false;
                    _worldInputEnabled = false;
                    break;
                case InputMode.GuiOnly:
                    _inputEnabled = true;
                    _guiInputEnabled = true;
                    _worldInputEnabled = false;
                    break;
                case InputMode.GameWorldOnly:
                    _inputEnabled = true;
                    _guiInputEnabled = false;
                    _worldInputEnabled = true;
                    break;
                case InputMode.All:
                    _inputEnabled = true;
                    _guiInputEnabled = true;
                    _worldInputEnabled = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("toSet");
            }
            
            if ( OnInputChange != null ) { OnInputChange(toSet); }
        }

        #region Modal Functions

        /// <summary>
        /// The UGUI manager gets the roots themselves. The legacy modal set becomes every object
        /// that owns a BoxCollider anywhere under those roots, inactive ones included. An empty or
        /// null list reaches only the UGUI manager.
        /// </summary>
        public void SetRecursiveModal(params GameObject[] modal)
        {
            UguiInputManager.SetRecursiveModal(modal);

            if (modal == null || modal.Length == 0)
                return;

            var collidersGameObjects = new List<GameObject>();
            foreach (GameObject go in modal)
            {
                var colliders = go.GetComponentsInChildren<BoxCollider>(true);
                foreach (var collider in colliders)
                {
                    collidersGameObjects.Add(collider.gameObject);
                }
            }
            SetModal(collidersGameObjects.ToArray());
        }
        public void SetModal(params GameObject[] modal)
        {
            SetModal(false, modal);
        }

        /// <summary>
        /// The UGUI module is updated only when isUguiModal is true, even for an empty or null
        /// list, which leaves the legacy set unchanged. Passing the same array instance again turns
        /// on multi-click mode instead of replacing the set.
        /// </summary>
        public void SetModal(bool isUguiModal, params GameObject[] modal)
        {
            if (isUguiModal)
            {
                UguiInputManager.SetModal(modal);
            }

            if (modal == null || modal.Length == 0)
                return;

			if(_modalObjects == modal)
			{
				_multiClick = true;
			}
			else
			{
				_multiClick = false;
            	_modalObjects = modal;
			}
            if (OnModalChange != null)
            {
                OnModalChange(true);
            }
        }

        /// <summary>
        /// Extends either the UGUI module or the legacy set, not both. An object already in the
        /// legacy set is not added twice but turns on multi-click mode. A new object turns that
        /// mode off and is appended by copying into an array one element longer.
        /// </summary>
        public void AddToModal(GameObject newObject, bool isUguiModal = false)
        {
            if ( newObject ==  null ) { return; }
            
            if (isUguiModal)
            {
                UguiInputManager.AddToModal(newObject);
            }
            else
            {
                _multiClick = IsModalObject(newObject);
                if (!_multiClick)
                {
                    var newModal = new GameObject[_modalObjects.Length + 1];
                    _modalObjects.CopyTo(newModal, 0);
                    newModal[newModal.Length - 1] = newObject;
                    _modalObjects = newModal;
                }
            }

            OnModalChange.SafeInvoke(true);
        }

        /// <summary>
        /// Removes the object from either the UGUI module or the legacy set, then reports false to
        /// OnModalChange.
        /// </summary>
        public void RemoveFromModals(GameObject modalObject, bool isUguiModal = false)
        {
            if (modalObject == null) { return; }

            if (isUguiModal)
            {
                UguiInputManager.RemoveFromModals(modalObject);
            }
            else if (_modalObjects != null)
            {
                _modalObjects.RemoveObjectAtIndex(_modalObjects.GetIndexOf(modalObject));
            }

            OnModalChange.SafeInvoke(false);
        }

        /// <summary>
        /// Clears both the UGUI and the legacy modal sets; with the legacy set null, every object
        /// can be touched and swipes can fire again.
        /// </summary>
        public void ClearModal()
        {
            UguiInputManager.ClearModal();
            _modalObjects = null;

            if (OnModalChange != null)
            {
                OnModalChange(false);
            }
        }

        #endregion

        #endregion
		// ------------------------------------------
		#region Private Methods
		// ------------------------------------------

        private void OnUpdate()
        {
            if ( Enabled == false ) { return; }

            // Runs before the input gates below, so the time-scale change applies even while input
            // is locked.
            if (_timeSpeedEnabled)
            {
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    Time.timeScale = 1.5f;
                }
                else if (UnityEngine.Input.GetMouseButtonUp(0))
                {
                    Time.timeScale = 1;
                }
            }

            var ckmClient = JellyServiceLocator.CkmClient;
            // Presses and releases are ignored while input is off, during a scene transition, or
            // while a web service call is pending.
            if (_inputEnabled == false || TransitionManager.Instance.IsTransitioning || ckmClient.IsCallingWebService)
            {
                return;
            }

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                GameObject gameObj = null;
                // The GUI camera is tried first, and the main camera only when it hits nothing; so
                // a GUI hit on a non-modal object also blocks the world behind it.
                if (_guiInputEnabled)
                {
                    gameObj = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>(),
                                                                       (int) Config.TouchLayers);
                    if (gameObj != null && IsModalObject(gameObj))
                    {
                        _clickedObject = gameObj;
                        gameObj.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
                    }
                }

                if (_worldInputEnabled && gameObj == null)
                {
                    gameObj = MouseHelper.GetMouseRaycastHitGameObject(Camera.main, (int) Config.TouchLayers);
                    if (gameObj != null && IsModalObject(gameObj))
                    {
                        _clickedObject = gameObj;
                        gameObj.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
                    }
                }

                // Press time and position are recorded even when nothing was touched, because
                // swipes are measured from here.
                _clickTime = Time.time;
                _click = UnityEngine.Input.mousePosition;

            }
            else if (UnityEngine.Input.GetMouseButtonUp(0))
            {
                var clickHandled = false;
                // Release matching uses all layers (-1), not TouchLayers. The hit object must be
                // the one touched on press, checked through the GUI camera first and then the main
                // camera.
                if ( _clickedObject != null )
                {
                    GameObject gameObj = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>(), -1);
                    if (gameObj != null && _clickedObject == gameObj)
                    {
                        // In multi-click mode, a completed tap on the modal object clears the
                        // modal set before OnRelease is sent.
                        if (_multiClick)
                        {
                            ClearModal();
                        }

                        clickHandled = true;
                        gameObj.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        gameObj = MouseHelper.GetMouseRaycastHitGameObject(Camera.main, -1);
                        if (gameObj != null && _clickedObject == gameObj)
                        {
                            if (_multiClick)
                            {
                                ClearModal();
                            }

                            clickHandled = true;
                            gameObj.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }

                // A swipe needs world input, no handled tap, no modal set, and a release within
                // SwipeMaxTime seconds of the press.
                if ( _inputEnabled && _worldInputEnabled && clickHandled == false && _modalObjects == null && 
                     Time.time - _clickTime <= Config.SwipeMaxTime)
                {
                    Vector3 dragDir = UnityEngine.Input.mousePosition - _click;

                    // Drags shorter than MinSwipeMagnitude pixels end the release handling here.
                    if (dragDir.magnitude < Config.MinSwipeMagnitude)
                        return;

                    // The swipe position is the press point as a fraction of the screen size; for
                    // example, a press at x 540 on a screen 1080 pixels wide gives 0.5.
                    float screenXPercent = _click.x / Screen.width;
                    float screenYPercent = _click.y / Screen.height;

                    // After normalizing, each dot product is the cosine to an axis; a drag from
                    // (100,100) to (100,300) becomes (0,1), so its dot with up is 1 and it counts
                    // as Up. Vertical is tested first. A 45-degree drag gives 0.707 on both axes,
                    // so it raises nothing if SwipeMinDotProduct is above 0.707.
                    dragDir.Normalize();

                    //Check for Up
                    float sizingResult = Vector3.Dot(Vector3.up, dragDir);
                    if (sizingResult >= Config.SwipeMinDotProduct)
                    {
                        RaiseSwipeEvent(SwipeDirection.Up, screenXPercent, screenYPercent);
                    }
                    //Check for Down
                    else if (sizingResult <= -Config.SwipeMinDotProduct)
                    {
                        RaiseSwipeEvent(SwipeDirection.Down, screenXPercent, screenYPercent);
                    }
                    else
                    {
                        //Check for Right
                        sizingResult = Vector3.Dot(Vector3.right, dragDir);
                        if (sizingResult >= Config.SwipeMinDotProduct)
                        {
                            RaiseSwipeEvent(SwipeDirection.Right, screenXPercent, screenYPercent);
                        }
                            //Check for Left
                        else if (sizingResult <= -Config.SwipeMinDotProduct)
                        {
                            RaiseSwipeEvent(SwipeDirection.Left, screenXPercent, screenYPercent);
                        }
                    }
                }
                
                // Reset so a later release cannot match this press.
                _clickedObject = null;
            }
        }

        /// <summary>
        /// A null modal set lets every object through; otherwise the object must be listed.
        /// </summary>
        private bool IsModalObject(GameObject toCheck)
        {
            if (_modalObjects == null)
                return true;

            foreach (var obj in _modalObjects)
            {
                if (obj == toCheck)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raised only when there are subscribers.
        /// </summary>
        private void RaiseSwipeEvent(SwipeDirection direction, float xPercent, float yPercent)
        {
            if (OnSwipe != null)
            {
                OnSwipe(direction, xPercent, yPercent);
            }
        }

        /// <summary>
        /// Detaches both helper callbacks and drops all subscribers; calling it again does nothing
        /// more, because removing a handler that is not attached has no effect.
        /// </summary>
        private void DestroyManager()
        {
            JBMonoHelper.HelperGameObject.OnUpdateFrame -= OnUpdate;
            JBMonoHelper.HelperGameObject.Destroyed -= DestroyManager;
            OnModalChange = null;
            OnSwipe = null;
            OnInputChange = null;
        }

        #endregion

        /// <summary>
        /// Teardown is shared with the helper object's Destroyed callback.
        /// </summary>
        public void Dispose()
        {
            DestroyManager();
        }
    }
}
