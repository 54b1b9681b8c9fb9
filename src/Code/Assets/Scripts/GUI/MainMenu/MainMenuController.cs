/*
 * Drives a sliding side menu made of a first page, a second page (settings or pirate avatars) and
 * a separate quests panel, all moved by Animator bool parameters and timed by the current clip
 * length. Each open or close runs OnBeginSlide, then a wait on the animator, then OnEndSlide;
 * together these set the state flags, swap the input lock, raise SideMenuStateChanged and adjust
 * the island-view and slot-machine HUD. While _isAnimating is true, Update turns the active
 * panel's anchored x position into a 0 to 1 progress that rotates the main camera and shifts the
 * listed GUI elements. OpenSideMenu and CloseSideMenu do nothing while another animation runs or a
 * scene transition is in progress. Start subscribes to input-manager modal changes and the Android
 * back callback, and OnDestroy removes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PirateKings.GUI;
using PirateKings.GUI.MainMenu;
using PirateKings.GUI.Side_Menus;
using UnityEngine;
using PirateKings.Input;
using MideRel;
using MideRel.Extensions;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuController : MonoBehaviour, IMainMenuInteractionInterface
    {
        /// <summary>
        /// Read straight from the second page controller, so it reflects whichever avatar that page
        /// currently holds.
        /// </summary>
        public string SelectedAvatarId { get { return _secondPageController.SelectedAvatarId; } }
        
        /// <summary>
        /// Raised from UpdateSlideProgress on every frame of an animation wait, with 0 when the
        /// panel sits one full width to the left and 1 when its anchored x is 0.
        /// </summary>
        public event Action<float> SideMenuSlideValueChanged;

        /// <summary>
        /// Raised by OnBeginSlide with the target state and again by OnEndSlide with the final
        /// state, and also by the tab show and hide methods with Closed or TabHidden.
        /// </summary>
        public event Action<MainMenuState> SideMenuStateChanged;

        /// <summary>
        /// Raised only after the second page's slide-right clip has finished, just before
        /// OnEndSlide commits the new state.
        /// </summary>
        public event Action<MainMenuState> SecondPageOpened;

        /// <summary>
        /// Set only in Awake and OnEndSlide, so during an animation it still holds the previous
        /// state; the guards in OpenSecondMenuPage and CloseSecondPage rely on this.
        /// </summary>
        public MainMenuState CurrentState { get; private set; }

        public bool IsMenuOpened { get; private set; }

        /// <summary>
        /// One flag covers every tab type, so showing or hiding only the quests tab also marks the
        /// main menu tab as changed.
        /// </summary>
        public bool IsTabVisible { get; private set; }

        /// <summary>
        /// Animator state names played directly through Animator.Play, not through parameters.
        /// </summary>
        private const string SecondMenuSlideLeftAnimation = "SecondMenuSlideLeft";
        private const string SecondMenuSlideRightAnimation = "SecondMenuSlideRight";
        /// <summary>
        /// Bool parameter names that must exist on the first menu and quests animators.
        /// </summary>
        private const string ANIMATOR_PARAM_IS_TAB_VISIBLE = "IsTabVisible";
        private const string ANIMATOR_PARAM_IS_OPEN = "IsOpen";
        private const string ANIMATOR_PARAM_IS_SECOND_PAGE_OPEN = "IsSecondPageOpen";

        /// <summary>
        /// Camera yaw range: progress 0 gives 270 degrees and progress 1 gives 255 degrees.
        /// </summary>
        [SerializeField] private float _cameraRotateYMax = 270f;
        [SerializeField] private float _cameraRotateYMin = 255;

        /// <summary>
        /// Horizontal offset applied at full progress; with 400, an element resting at x = 100 ends
        /// at x = 500 when the menu is fully open.
        /// </summary>
        [SerializeField] private float _xAdditionToAffectedGuiElements= 400f;
        [SerializeField] private Transform[] _affectedGuiElemens;
        [SerializeField] private MainMenuSecondPageController _secondPageController;
        [SerializeField] private MainMenuFirstPageController _firstPageController;
        [SerializeField] private TokenCountdown _tokenCountdown;

        [SerializeField] private Animator _firstMenuAnimator;
        [SerializeField] private Animator _secondMenuAnimator;
        [SerializeField] private Animator _questsMenuAnimator;
        [SerializeField] private RectTransform _firstMenuRectTransform;
        [SerializeField] private RectTransform _questsMenuRectTransform;
        [SerializeField] private GameObject _closeArea;
        
        /// <summary>
        /// GameObjects toggled together by EnableOpenButtonColliders; null entries are skipped.
        /// </summary>
        [SerializeField] private GameObject[] _sideMenuColliders;
        [SerializeField] private GameObject[] _hideableContent;

        /// <summary>
        /// True only from one frame after an animation starts until its clip length has elapsed; it
        /// gates Update, the public open and close calls, and both second-page methods.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// Resting x position of each affected element, keyed by its transform, used as the start
        /// point of the slide offset.
        /// </summary>
        private Dictionary<Transform, float> initialAffectedElementsPositionsDict;
        /// <summary>
        /// Set by CloseSideMenu and read by the island-view handlers to skip their work; OnEndSlide
        /// clears it after those handlers have run.
        /// </summary>
        private bool _isClosingOnTransition;
        /// <summary>
        /// The one input lock currently held; every slide step releases it before taking a new one,
        /// so locks do not pile up.
        /// </summary>
        private InputLockObject _inputLock;
        /// <summary>
        /// Set true at the start of opening the quests panel and false only after its close
        /// finishes, so UpdateSlideProgress tracks the quests rect for the whole animation.
        /// </summary>
        private bool _isQuestsMenuOpen;

        private void Awake()
        {
            // Runs before any slide, while IsMenuOpened is still false, so the raw x positions are
            // recorded as resting positions.
            SaveInitialPositionOfEffectedGuiElements();

            JellyServiceLocator.RegisterMainMenuTarget(this);
            IsSideMenuOpen = false;
            CurrentState = MainMenuState.Closed;
            IsTabVisible = true;
        }
        
        private void Start()
        {
            JellyServiceLocator.InputManager.OnModalChange += OnLegacyInputManagerModalChange;
            SubscribeToAndroidInputManager();
        }

        private void Update()
        {
            // Elements are moved only while an animator wait is in progress; between animations
            // they stay where the last frame put them.
            if (_isAnimating)
            {
                UpdateSlideProgress();
            }
        }

        private void OnDestroy()
        {
            // The null check lets teardown continue when the input manager is already gone.
            if (JellyServiceLocator.InputManager != null) {
                JellyServiceLocator.InputManager.OnModalChange -= OnLegacyInputManagerModalChange;
            }
            UnsubscribeFromAndroidInputManager();
        }

        /// <summary>
        /// Set true by OnBeginSlide and to the open result by OnEndSlide; OpenSideMenuInternal
        /// checks it after waiting to see whether a close already ended the slide.
        /// </summary>
        public bool IsDraggableUiOpen { get; private set; }
        public bool IsSideMenuOpen { get; private set; }
        public bool IsLeftMenuOpen { get; private set; }
        public float CurrentDraggableSlideProgress { get; private set; }
        public float DragSlideTime { get; private set; }
        public bool IsProfileActive { get; private set; }
        /// <summary>
        /// Only records the value passed to SetActive; it never changes the GameObject's active
        /// state.
        /// </summary>
        public bool IsActiveSelf { get; private set; }

        public void OpenSideMenu()
        {
            // Refuses when already open, mid-animation or during a scene transition, so a second
            // tap cannot start an overlapping slide.
            if (IsMenuOpened || _isAnimating || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning)
            {
                return;
            }

            JellyServiceLocator.CoroutineService.StartCoroutine(OpenSideMenuInternal());
        }

        public void CloseSideMenu(bool onTransition = false, Action closeEndCallback = null)
        {
            if (!IsMenuOpened || _isAnimating || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning)
            {
                return;
            }

            // Stored for the island-view handlers that OnBeginSlide and OnEndSlide call;
            // OnEndSlide resets it.
            _isClosingOnTransition = onTransition;
            // When the quests panel is open, closing goes through the quests toggle instead of the
            // first page, and the callback runs after that close finishes.
            JellyServiceLocator.CoroutineService.StartCoroutine(_isQuestsMenuOpen ? CloseQuestsMenuWithCallback(closeEndCallback) : CloseSideMenuInternal(closeEndCallback));
        }

        /// <summary>
        /// Only called while the quests panel is open, so the toggle always takes its closing
        /// branch here.
        /// </summary>
        private IEnumerator CloseQuestsMenuWithCallback(Action closeEndCallback)
        {
            yield return ShowHideQuestsMenu();
            closeEndCallback?.SafeInvoke();
        }
        
        public void OpenSettingsMenu()
        {
            // The view is switched before the slide starts so the right content is visible as the
            // page moves in.
            _secondPageController.SwitchToSettingsView();
            OpenSecondMenuPage(MainMenuState.SettingsOpened);
        }
        
        public void OpenMyPiratesMenu()
        {
            _secondPageController.SwitchToMyPirateAvatarsView();
            OpenSecondMenuPage(MainMenuState.MyPirateAvatarsOpened);
        }

        /// <summary>
        /// Toggles the quests panel; unlike OpenSideMenu it does not check _isAnimating.
        /// </summary>
        public void OpenQuestsMenu()
        {
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning)
            {
                return;
            }

            JellyServiceLocator.CoroutineService.StartCoroutine(ShowHideQuestsMenu());
        }

        private void UnsubscribeFromAndroidInputManager()
        {
            JellyServiceLocator.AndroidInput.OnCloseMenu -= OnAndroidBackButton;
        }

        private void SubscribeToAndroidInputManager()
        {
            // Removing first means repeated calls leave exactly one subscription.
            JellyServiceLocator.AndroidInput.OnCloseMenu -= OnAndroidBackButton;
            JellyServiceLocator.AndroidInput.OnCloseMenu += OnAndroidBackButton;
        }
        
        /// <summary>
        /// Returning true marks the back press as handled; it is consumed only while the quests
        /// panel is open.
        /// </summary>
        private bool OnAndroidBackButton()
        {
            if (_isQuestsMenuOpen)
            {
                StartCoroutine(CloseQuestsMenu());
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Opening sets the flag first so progress tracking reads the quests rect, hides only the
        /// main menu tab, then waits for the quests animator before committing SideMenuOpened and
        /// logging analytics.
        /// </summary>
        private IEnumerator ShowHideQuestsMenu()
        {
            if (_isQuestsMenuOpen)
            {
                yield return CloseQuestsMenu();
            }
            else
            {
                _isQuestsMenuOpen = true;
                HideSideMenuTab(true, SideMenuType.MainMenu);
                OnBeginSlide(MainMenuState.SideMenuOpened);
                _questsMenuAnimator.SetBool(ANIMATOR_PARAM_IS_OPEN, true);
                yield return JellyServiceLocator.CoroutineService.StartCoroutine(WaitForCurrentAnimationToEnd(_questsMenuAnimator));
                OnEndSlide(true, MainMenuState.SideMenuOpened);
                AnalyticsManager.LogQuestMenuOpen();
            }
        }
        
        /// <summary>
        /// The tab is shown without its own Closed event because OnBeginSlide and OnEndSlide raise
        /// state events; the flag is cleared after OnEndSlide so the quests rect stays the tracked
        /// one until the end.
        /// </summary>
        private IEnumerator CloseQuestsMenu()
        {
            ShowSideMenuTab(SideMenuType.MainMenu, false);
            _questsMenuAnimator.SetBool(ANIMATOR_PARAM_IS_OPEN, false);
            OnBeginSlide(MainMenuState.Closed);
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(WaitForCurrentAnimationToEnd(_questsMenuAnimator));
            OnEndSlide(false, MainMenuState.Closed);
            _isQuestsMenuOpen = false;
        }

        public void ReturnToSideMenuFromSecondPage()
        {
            StartCoroutine(CloseSecondPage());
        }

        /// <summary>
        /// Works only from SettingsOpened or MyPirateAvatarsOpened and when no animation is
        /// running; it returns to SideMenuOpened while keeping IsMenuOpened as it was.
        /// </summary>
        public IEnumerator CloseSecondPage()
        {
            if (_isAnimating || (CurrentState != MainMenuState.SettingsOpened && CurrentState != MainMenuState.MyPirateAvatarsOpened))
            {
                yield break;
            }
            
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);
            
            OnBeginSlide(MainMenuState.SideMenuOpened);
            
            if (CurrentState == MainMenuState.MyPirateAvatarsOpened)
            {
                JellyServiceLocator.GameplayEventBus.ReportMyPiratesmenuPageBeginClose();
            }
            
            // The second page's slide-left runs alongside and is not awaited; its page is closed
            // when its own clip ends, while this coroutine waits on the first menu animator.
            JellyServiceLocator.CoroutineService.StartCoroutine(PlayAnimation(_secondMenuAnimator, SecondMenuSlideLeftAnimation, null, () =>
            {
                _secondPageController.ClosePage();
            }));
            
            _firstMenuAnimator.SetBool(ANIMATOR_PARAM_IS_SECOND_PAGE_OPEN, false);
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(WaitForCurrentAnimationToEnd(_firstMenuAnimator));
            OnEndSlide(IsMenuOpened, MainMenuState.SideMenuOpened);
        }

        /// <summary>
        /// When the menu is open the offset is subtracted to recover the resting position; for
        /// example an element at x = 500 with a 400 offset is stored as 100. The first call fills a
        /// new dictionary and later calls overwrite entries.
        /// </summary>
        private void SaveInitialPositionOfEffectedGuiElements()
        {
            if (initialAffectedElementsPositionsDict == null)
            {
                initialAffectedElementsPositionsDict = new Dictionary<Transform, float>();
                foreach (var affectedGuiElem in _affectedGuiElemens)
                {
                    float xPosition = IsMenuOpened ? affectedGuiElem.localPosition.x - _xAdditionToAffectedGuiElements : affectedGuiElem.localPosition.x;
                    initialAffectedElementsPositionsDict.Add(affectedGuiElem, xPosition);
                }
            }
            else
            {
                foreach (var affectedGuiElem in _affectedGuiElemens)
                {
                    float xPosition = IsMenuOpened ? affectedGuiElem.localPosition.x - _xAdditionToAffectedGuiElements : affectedGuiElem.localPosition.x;
                    initialAffectedElementsPositionsDict[affectedGuiElem] = xPosition;    
                }
            }
        }

        private void OnLegacyInputManagerModalChange(bool isModal)
        {
            // Modal input disables the open-button colliders at once, and they come back when the
            // modal ends.
            EnableOpenButtonColliders(!isModal, 0f);
        }

        private void OpenSecondMenuPage(MainMenuState newState)
        {
            // A second page can only open from the fully open first page and never during an
            // animation.
            if (_isAnimating || CurrentState != MainMenuState.SideMenuOpened)
            {
                return;
            }
            OnBeginSlide(newState);
            _firstMenuAnimator.SetBool(ANIMATOR_PARAM_IS_SECOND_PAGE_OPEN, true);
            StartCoroutine(PlayAnimation(_secondMenuAnimator, SecondMenuSlideRightAnimation, null, () =>
            {
                SecondPageOpened?.SafeInvoke(newState);
                OnEndSlide(IsMenuOpened, newState);
            }));
        }

        /// <summary>
        /// Progress is clamped by InverseLerp; with a 600 wide rect at anchored x = -150 it gives
        /// 0.75, which then drives the camera and the GUI offsets.
        /// </summary>
        private void UpdateSlideProgress()
        {
            RectTransform rectTransform = _isQuestsMenuOpen ? _questsMenuRectTransform : _firstMenuRectTransform;

            CurrentDraggableSlideProgress = Mathf.InverseLerp(-rectTransform.rect.width, 0f, rectTransform.anchoredPosition.x);
            SideMenuSlideValueChanged?.SafeInvoke(CurrentDraggableSlideProgress);

            SetCameraPositionXAccordingSlideValue();
            SetAffectedGuiElementsPositionAccordingCurrentSlideValue();
        }

        /// <summary>
        /// Plays the named state from the given normalized time, waits its clip length, then
        /// invokes the completion callback.
        /// </summary>
        private IEnumerator PlayAnimation(Animator animator, string animationName, Action onAnimationStart = null, Action onAnimationComplete = null, int layer = 0, float normalizedTime = 0f)
        {
            animator.Play(animationName, layer, normalizedTime);
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(WaitForCurrentAnimationToEnd(animator));
            onAnimationComplete?.SafeInvoke();
        }

        /// <summary>
        /// Only the quests tab is hidden here. If a close has ended the slide during the wait,
        /// IsDraggableUiOpen is false and OnEndSlide is skipped, leaving the state that close set.
        /// </summary>
        private IEnumerator OpenSideMenuInternal()
        {
            HideSideMenuTab(true, SideMenuType.Quests);
            
            OnBeginSlide(MainMenuState.SideMenuOpened);
            _firstMenuAnimator.SetBool(ANIMATOR_PARAM_IS_OPEN, true);
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(WaitForCurrentAnimationToEnd(_firstMenuAnimator));
            if (!IsDraggableUiOpen)
            {
                yield break;
            }
            OnEndSlide(true, MainMenuState.SideMenuOpened);
        }

        private void SetCameraPositionXAccordingSlideValue()
        {
            // Lerps from max to min, so progress 0.75 gives 270 + (255 - 270) * 0.75 = 258.75
            // degrees; the x and z angles are kept.
            float cameraRotationY = Mathf.Lerp(_cameraRotateYMax, _cameraRotateYMin, CurrentDraggableSlideProgress);
            Camera.main.transform.localRotation = Quaternion.Euler(Camera.main.transform.localRotation.eulerAngles.x, cameraRotationY, Camera.main.transform.localRotation.eulerAngles.z);
        }

        private void SetAffectedGuiElementsPositionAccordingCurrentSlideValue()
        {
            if (initialAffectedElementsPositionsDict == null)
            {
                return;
            }
            
            foreach (var affectedGuiElement in _affectedGuiElemens)
            {
                if (affectedGuiElement == null)
                {
                    continue;
                }

                var initialXPosition = initialAffectedElementsPositionsDict[affectedGuiElement];
                var finalXPosition = initialXPosition + _xAdditionToAffectedGuiElements;
                // With a resting x of 100, an offset of 400 and progress 0.75, the element is
                // placed at x = 400.
                var actualPosition = Mathf.Lerp(initialXPosition, finalXPosition, CurrentDraggableSlideProgress);
                affectedGuiElement.localPosition = new Vector3(actualPosition, affectedGuiElement.localPosition.y, affectedGuiElement.localPosition.z);
            }
        }
        
        /// <summary>
        /// The state is BeginClose while the first menu slides out, and Closed once it ends; the
        /// quests tab is shown without its own Closed event, and the callback runs last.
        /// </summary>
        private IEnumerator CloseSideMenuInternal(Action closeEndCallback = null)
        {
            OnBeginSlide(MainMenuState.BeginClose);
            _firstMenuAnimator.SetBool(ANIMATOR_PARAM_IS_OPEN, false);
            ShowSideMenuTab(SideMenuType.Quests, false);
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(WaitForCurrentAnimationToEnd(_firstMenuAnimator));
            OnEndSlide(false, MainMenuState.Closed, closeEndCallback);
        }

        /// <summary>
        /// Releases any held lock and takes one with InputMode.None for the duration of the slide,
        /// hides navigation buttons, and lets the island and slot-machine HUD react while
        /// IsSideMenuOpen still has its old value.
        /// </summary>
        private void OnBeginSlide(MainMenuState newState)
        {
            JellyServiceLocator.GameplayEventBus.ReportMenuDragBegin();
            SideMenuStateChanged?.SafeInvoke(newState);
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Opening main menu", false));

            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
            IsDraggableUiOpen = true;

            HandleMyIslandViewOnSlideBegin();
            HandleSlotMachineOnSlideStart();
        }

        /// <summary>
        /// Flags are committed before the HUD handlers run so they see the new open state. An open
        /// menu keeps a UGuiOnly lock so only UI input works; a closed one holds no lock. The state
        /// event and then the callback fire last.
        /// </summary>
        private void OnEndSlide(bool isMenuOpened, MainMenuState newState, Action onSlideEndCallback = null)
        {
            CurrentState = newState;
            IsMenuOpened = isMenuOpened;
            IsSideMenuOpen = isMenuOpened;
            IsDraggableUiOpen = isMenuOpened;
            JellyServiceLocator.GameplayEventBus.ReportMenuDragEnd(isMenuOpened);
            _closeArea.SetActive(isMenuOpened);
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);

            if (IsMenuOpened)
            {
                _inputLock = JellyServiceLocator.InputManager.LockInput(
                    new InputLockRequest(InputMode.UGuiOnly, name, "main menu opened", false));
            }

            HandleMyIslandViewOnSlideEnd();
            HandleSlotMachineOnSlideEnd();
            _isClosingOnTransition = false;
            SideMenuStateChanged?.SafeInvoke(CurrentState);
            onSlideEndCallback?.SafeInvoke();
        }

        private void HandleSlotMachineOnSlideStart()
        {
            // Only reacts while the game is on the slot machine screen.
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.SlotMachine)
            {
                return;
            }
            // The token countdown is hidden only when a slide starts from a closed menu, that is,
            // on opening.
            if (!IsSideMenuOpen && _tokenCountdown.Fader.IsVisible)
            {
                _tokenCountdown.Hide();
            }
        }

        private void HandleSlotMachineOnSlideEnd()
        {
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.SlotMachine)
            {
                return;
            }
            // The countdown comes back only when the menu ended closed, it is not already visible
            // and no scene transition is running.
            if (!IsMenuOpened && !_tokenCountdown.Fader.IsVisible && !JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning)
            {
                StartCoroutine(_tokenCountdown.Show());
            }
        }

        private void HandleMyIslandViewOnSlideBegin()
        {
            // Skipped outside the island view, during a scene transition, or when the close was
            // requested as part of a transition.
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning || _isClosingOnTransition)
            {
                return;
            }

            // The finished-island panel and its action popup are hidden together so neither stays
            // on top of the menu.
            if (JellySingletonHolder<GUIManager, GUIManager>.Instance.FinishedIsland.IsVisible)
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.HideFinishIsland();
                JellyServiceLocator.ActionPopupManager.Hide();
            }
            JellySingletonHolder<IslandNameView, IslandNameView>.Instance.Hide(false);
        }

        private void HandleMyIslandViewOnSlideEnd()
        {
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning || _isClosingOnTransition)
            {
                return;
            }

            // The island name view is shown again only when the menu closed, the view is not
            // already open, the island is not finished and the island shop is closed.
            if (!IsSideMenuOpen && !JellySingletonHolder<IslandNameView, IslandNameView>.Instance.IsOpen && !JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishIsland && !JellyServiceLocator.IslandShop.IsOpen)
            {
                StartCoroutine(JellySingletonHolder<IslandNameView, IslandNameView>.Instance.Show(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata));
            }

            // After closing, island shop touch is restored and a finished island brings back its
            // panel, plus the final message when the last island is done.
            if (!IsSideMenuOpen)
            {
                JellyServiceLocator.IslandShop.EnableTouch();
                if (JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishIsland)
                {
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFinishIsland();
                    if (JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishMaxIsland)
                    {
                        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFinalIslandMessage();
                    }
                }
            }
        }
        
        /// <summary>
        /// OpenMyPiratesMenu needs CurrentState to be SideMenuOpened, which holds only if the open
        /// slide reached OnEndSlide.
        /// </summary>
        private IEnumerator OpenSideMenuFollowedByMyPiratesMenu()
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(OpenSideMenuInternal());
            OpenMyPiratesMenu();
        }
        
        private IEnumerator OpenSideMenuFollowedBySettingsMenu()
        {
            yield return JellyServiceLocator.CoroutineService.StartCoroutine(OpenSideMenuInternal());
            OpenSettingsMenu();
        }

        private IEnumerator WaitForCurrentAnimationToEnd(Animator animator)
        {
            // Waits one frame first so the animator has entered the state set by SetBool or Play
            // before its length is read from layer 0.
            yield return null;
            _isAnimating = true;
            var animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
            var clipLength = animatorStateInfo.length;
            yield return new WaitForSeconds(clipLength);
            // The flag is shared, so when two waits overlap, as in CloseSecondPage, the first to
            // finish clears it.
            _isAnimating = false;
        }

        private IEnumerator EnableOpenButtonCollidersInternal(bool isEnabled, float delay = 0f)
        {
            // A zero delay still yields once through WaitForSeconds before the colliders change.
            yield return new WaitForSeconds(delay);
            foreach (var collider in _sideMenuColliders)
            {
                if (collider == null)
                {
                    continue;
                }
                collider.SetActive(isEnabled);
            }
        }

        public void SetPlayerName(string playerName)
        {
            // Both pages show the player name, so each is updated.
            _firstPageController.SetPlayerName(playerName);
            _secondPageController.SetPlayerName(playerName);
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            _secondPageController.UpdateStarsAmount(starsAmount);
        }

        public void UpdatePlayerCash(long cashAmount)
        {
            _secondPageController.UpdatePlayerCash(cashAmount);
        }

        public void Close()
        {
            CloseSideMenu();
        }

        /// <summary>
        /// Does nothing when the tab is already visible; otherwise it activates this GameObject,
        /// sets the tab parameter on the chosen animators and may announce Closed.
        /// </summary>
        public void ShowSideMenuTab(SideMenuType menuType = SideMenuType.All, bool fireClosedEvent = true)
        {
            if (IsTabVisible)
            {
                return;
            }
            var animators = GetAnimatorsListFromSideMenuType(menuType);
            gameObject.SetActive(true);
            foreach (var animator in animators)
            {
                if (animator == null)
                {
                    continue;
                }
                animator.SetBool(ANIMATOR_PARAM_IS_TAB_VISIBLE, true);
            }
            IsTabVisible = true;
            if (fireClosedEvent)
            {
                SideMenuStateChanged?.SafeInvoke(MainMenuState.Closed);
            }
        }

        /// <summary>
        /// Maps a menu type to its animators; any value other than the three handled ones throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private IEnumerable<Animator> GetAnimatorsListFromSideMenuType(SideMenuType menuType)
        {
            List<Animator> list = new List<Animator>();
            
            switch (menuType)
            {
                case SideMenuType.MainMenu:
                    list.Add(_firstMenuAnimator);
                    break;
                case SideMenuType.Quests:
                    list.Add(_questsMenuAnimator);
                    break;
                case SideMenuType.All:
                    list.Add(_firstMenuAnimator);
                    list.Add(_questsMenuAnimator);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(menuType), menuType, null);
            }

            return list;
        }

        /// <summary>
        /// Does nothing when the tab is already hidden; otherwise it clears the tab parameter on
        /// the chosen animators and announces TabHidden.
        /// </summary>
        public void HideSideMenuTab(bool animate, SideMenuType menuType = SideMenuType.All)
        {
            if (!IsTabVisible)
            {
                return;
            }
            var animators = GetAnimatorsListFromSideMenuType(menuType);
            foreach (var animator in animators)
            {
                if (animator == null)
                {
                    continue;
                }
                animator.SetBool(ANIMATOR_PARAM_IS_TAB_VISIBLE, false);
            }
            IsTabVisible = false;
            SideMenuStateChanged?.SafeInvoke(MainMenuState.TabHidden);
        }
        
        public void SetActive(bool isActive)
        {
            IsActiveSelf = isActive;
        }

        public void SwitchToEditProfile()
        {
            // Runs on the GameManager's coroutine helper, which opens the side menu and then the
            // avatars page.
            JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(OpenSideMenuFollowedByMyPiratesMenu());
        }

        public void SwitchToSettings()
        {
            JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(OpenSideMenuFollowedBySettingsMenu());
        }

        public void EnableOpenButtonColliders(bool isEnabled, float delay = 0f)
        {
            // A Unity coroutine cannot be started on an inactive GameObject, so the call is
            // skipped then.
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            StartCoroutine(EnableOpenButtonCollidersInternal(isEnabled, delay));
        }

        public IEnumerator WaitDraggableSlideOpen()
        {
            // Runs the open sequence inline, so the caller resumes after the open animation ends.
            yield return OpenSideMenuInternal();
        }

        public IEnumerator WaitDraggableSlideClose()
        {
            // When a slide is in progress, this waits for it to finish and closes only if the menu
            // ended open; otherwise it closes right away without checking the open state.
            if (_isAnimating)
            {
                while (_isAnimating)
                {
                    yield return null;
                }
                if (IsDraggableUiOpen)
                {
                    yield return StartCoroutine(CloseSideMenuInternal());
                }
            }
            else
            {
                yield return StartCoroutine(CloseSideMenuInternal());
            }
        }
    }
}
