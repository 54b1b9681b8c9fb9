    /*
     * Places the feature indicators over the wheel screen and controls when they are visible and
     * usable. Nothing happens until the tutorial reaches Finished or a later state. At that point
     * the view's starting x is captured, wheel, side menu and transition events are hooked,
     * indicators are built from login feature flags, and visibility is set from the current
     * transition state. After that, the view shows on the wheel, hides when leaving it or when the
     * side menu opens, and is locked during a spin. It also slides sideways with the side menu.
     * OnRemove unhooks all three event groups.
     */
    using strange.extensions.mediation.impl;
    using UnityEngine;
using PirateKings.Framework.Views.Indicators;
using PirateKings.GUI.MainMenu;



namespace PirateKings.Framework.Mediators.Indicators
{
    public class GameIndicatorsMediator : Mediator
    {
        [Inject]
        public GameIndicatorsView View { get; set; }

        [Inject]
        public TransitionManager TransitionManager { get; set; }

        /// <summary>
        /// The resting anchored x; the side menu slide moves the view away from this value and
        /// back.
        /// </summary>
        private float _viewInitialXPosition;
        /// <summary>
        /// The anchored x the view reaches when the side menu slide value is 1.
        /// </summary>
        private const float NAV_ICON_SCROLL_LEFT_ANCHORED_X_POSITION = 200f;
        /// <summary>
        /// Set true on the menu's Closed state and false on TabHidden; OnTransitionEnd counts it as
        /// the menu being visible even while IsTabVisible is false.
        /// </summary>
        private bool _mainMenuTabIsBeingOpen;

        private float InitialViewXPosition
        {
            get { return _viewInitialXPosition; }
        }

        public GameIndicatorsMediator()
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();
            SubscribeToTutorialEvents();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            UnsubscribeFromTutorialEvents();
            UnsubscribeFromShowHideTriggers();
            UnsubscribeFromWheelEvents();
        }

        private void SubscribeToTutorialEvents()
        {
            // Removing before adding keeps a single subscription if OnRegister runs again.
            MideRel.JellyServiceLocator.GameplayEventBus.TutorialStateChanged -=
                OnTutorialStateChanged;
            MideRel.JellyServiceLocator.GameplayEventBus.TutorialStateChanged +=
                OnTutorialStateChanged;
        }

        private void UnsubscribeFromTutorialEvents()
        {
            MideRel.JellyServiceLocator.GameplayEventBus.TutorialStateChanged -=
                OnTutorialStateChanged;
        }

        private void OnTutorialStateChanged(TutorialManager.TutorialState oldState,
            TutorialManager.TutorialState newState)
        {
            // Relies on the enum's declared order: states before Finished are ignored, and each
            // change to Finished or a later state runs the whole setup below.
            if (newState < TutorialManager.TutorialState.Finished)
            {
                return;
            }

            // Read before anything moves the view, so it is the position the slide returns to at
            // value 0.
            _viewInitialXPosition = View.AnchoredPosition.x;
            SubscribeToWheelEvents();
            SubscribeToShowHideTriggers();
            CreateIndicators();
            SetInitialState();
        }

        private void SubscribeToWheelEvents()
        {
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnWheelSpinStarted;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd += OnWheelSpinStarted;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnWheelSpinEnded;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnWheelSpinEnded;
        }

        private void UnsubscribeFromWheelEvents()
        {
            // The wheel singleton may be gone at removal time, and this also runs when the
            // tutorial never finished and nothing was hooked.
            if(JellySingletonHolder<IWheel, Wheel>.Instance != null)
            {
                JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnWheelSpinStarted;
                JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnWheelSpinEnded;
            }
        }

        private void OnWheelSpinStarted(bool isFastSpin)
        {
            View.SetInteractable(false);
        }

        private void OnWheelSpinEnded(WheelSegmentEconomy economy)
        {
            // If a spin ends away from the wheel state or during a transition, the indicators stay
            // disabled; otherwise they become usable again.
            bool interactable = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel && !TransitionManager.IsTransitioning;
            View.SetInteractable(interactable);
        }

        private void SubscribeToShowHideTriggers()
        {
            SubscribeOnMainMenuEvents();
            SubscribeOnTransitionManagerEvents();
        }

        private void UnsubscribeFromShowHideTriggers()
        {
            UnsubscribeFromMainMenuEvetns();
            UnsubscribeFromTransitionManagerEvents();
        }

        private void SubscribeOnMainMenuEvents()
        {
            MideRel.JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged -= OnSideMenuSlideValueChanged;
            MideRel.JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged += OnSideMenuSlideValueChanged;
            MideRel.JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
            MideRel.JellyServiceLocator.MainMenuInterface.SideMenuStateChanged += OnSideMenuStateChanged;
        }

        private void OnSideMenuStateChanged(MainMenuState state)
        {
            switch (state)
            {
                case MainMenuState.Closed:
                    // Closed shows the indicators when the wheel state is current, and sets the
                    // flag so that a transition ending later can show them too.
                    _mainMenuTabIsBeingOpen = true;
                    if (TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel)
                    {
                        View.Show();
                    }
                    break;
                case MainMenuState.TabHidden:
                    _mainMenuTabIsBeingOpen = false;
                    View.Hide();
                    break;
                case MainMenuState.SideMenuOpened:
                    // Opening the side menu hides the indicators but leaves the flag alone; the
                    // avatar and settings states change nothing.
                    View.Hide();
                    break;
                case MainMenuState.MyPirateAvatarsOpened:
                    break;
                case MainMenuState.SettingsOpened:
                    break;
            }
        }

        private void UnsubscribeFromMainMenuEvetns()
        {
            MideRel.JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged -= OnSideMenuSlideValueChanged;
            MideRel.JellyServiceLocator.MainMenuInterface.SideMenuStateChanged -= OnSideMenuStateChanged;
        }

        private void OnSideMenuSlideValueChanged(float normalizedSlideValue)
        {
            // Only x changes; y keeps the view's current anchored value.
            var pos = View.AnchoredPosition;
            // Mathf.Lerp clamps the value to 0..1. For example, with a start x of -50 and a slide
            // of 0.5, x = -50 + (200 - -50) * 0.5 = 75, and at a slide of 1 the view sits at 200.
            float x = Mathf.Lerp(InitialViewXPosition, NAV_ICON_SCROLL_LEFT_ANCHORED_X_POSITION, normalizedSlideValue);
            pos.x = x;
            View.SetAnchoredPosition(pos);
        }

        private void OnMainMenuClosed(MainMenuState state)
        {
            OnSideMenuSlideValueChanged(0);
            var interactable = TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel && !TransitionManager.IsTransitioning;
            if (interactable)
            {
                View.Show();
            }
        }

        private void SubscribeOnTransitionManagerEvents()
        {
            TransitionManager.OnTransitionStart -= OnTransitionStart;
            TransitionManager.OnTransitionStart += OnTransitionStart;
            TransitionManager.OnTransitionEnd -= OnTransitionEnd;
            TransitionManager.OnTransitionEnd += OnTransitionEnd;
        }

        private void UnsubscribeFromTransitionManagerEvents()
        {
            TransitionManager.OnTransitionStart -= OnTransitionStart;
            TransitionManager.OnTransitionEnd -= OnTransitionEnd;
        }

        private void OnTransitionStart(TransitionManager.TransitionState from, TransitionManager.TransitionState to,
            float animationLength)
        {
            // Hides as soon as a transition leaves the wheel, whatever the destination, before the
            // transition animation plays.
            if (from == TransitionManager.TransitionState.Wheel)
            {
                View.Hide();
            }
        }

        private void OnTransitionEnd(TransitionManager.TransitionState endState)
        {
            bool mainMenuVisible = MideRel.JellyServiceLocator.MainMenuInterface.IsTabVisible ||
                                   _mainMenuTabIsBeingOpen;
            
            // Both conditions are needed: a transition that ends on the wheel while the menu tab
            // counts as hidden keeps the indicators hidden.
            if (endState == TransitionManager.TransitionState.Wheel && mainMenuVisible)
            {
                View.Show();
            }
        }

        private void SetInitialState()
        {
            // Visibility at setup depends only on the wheel state; the menu flag is not checked
            // here.
            if (TransitionManager.CurrentState == TransitionManager.TransitionState.Wheel)
            {
                View.Show();
            }
            else
            {
                View.Hide();
            }
        }

        private void CreateIndicators()
        {
            // Fixed at false, so the first placeholder is always deactivated and the powerups
            // prefab is never instantiated.
            bool metricsEnabled = false;
            // The gifting and friends-connector indicators follow flags in the stored login
            // response, which must already be set when the tutorial finishes.
            bool giftsEnabled = LoginResponseContainer.LoginResponse.Variables.gifting_enabled;

            bool connectorEnabled = LoginResponseContainer.LoginResponse.Variables.friends_connector;

            CreateIndicatorsInternal(metricsEnabled, View.FirstIconPlaceholder, View.PowerupsIndicatorPrefab);
            CreateIndicatorsInternal(giftsEnabled, View.SecondPlaceholder, View.GiftingIndicatorPrefab);
            CreateIndicatorsInternal(connectorEnabled, View.ThirdPlaceholder, View.FriendsConnectorIndicatorPrefab);
            TraceLogGiftingIndicator(giftsEnabled);
        }

        private void CreateIndicatorsInternal(bool featureFlag, Transform placeholder, GameObject prefab)
        {
            if (featureFlag)
            {
                CreateIndicator(placeholder, prefab);
            }
            else
            {
                // A disabled feature deactivates its whole placeholder instead of leaving an empty
                // slot.
                placeholder.gameObject.SetActive(false);
            }
        }

        private static void TraceLogGiftingIndicator(bool giftsEnabled)
        {
            var logMessage = string.Format("The Gifting nav button visible on login: {0}", giftsEnabled);
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(logMessage, "Main");
        }

        private void CreateIndicator(Transform parent, GameObject indicatorPrefab)
        {
            var instance = GameObject.Instantiate(indicatorPrefab);
            var instanceRectTransform = instance.GetComponent<RectTransform>();
            // With worldPositionStays set to false, the instance takes its local position under
            // the placeholder instead of keeping its world position from spawn; x and y scale are
            // then set to 1.
            instanceRectTransform.SetParent(parent, false);
            instanceRectTransform.localScale = Vector2.one;
        }
    }
}
