/*
 * Main-menu slot that holds either a tournament counter or a promotional nav button, created at
 * runtime by instantiating the matching prefab into its own container. The promo modes keep the
 * spawned PromotionalNavButtonMediator and can subscribe to its Initialized event, so the button
 * is shown only after it reports success. OnDestroy removes that subscription. The slot's own
 * RectTransform is cached in Awake and lets callers read and move its anchored position.
 */
using PirateKings.Assets.Scripts.Framework.Mediators.NavButtons;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views {
    public class PromoOrTournamentIconView : View {
        
        #region Messages

        protected override void Awake() {
            base.Awake();

            // SetAnchoredPosition and AnchoredPosition use this cached transform, so both need
            // Awake to have run first.
            _selfRectTransform = GetComponent<RectTransform>();
        }

        protected override void OnDestroy() {
            // The mediator is null if neither promo mode has run, so the check avoids touching a
            // missing object.
            if (_promoNavButtonMediator != null) {
                _promoNavButtonMediator.Initialized -= OnPromoNavButtonInitialized;
            }
            
            base.OnDestroy();
        }
        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Each call instantiates a new counter, and the field keeps only the most recent one.
        /// </summary>
        public void SetInTournamentsMode() {
            var tournamentCounterGameObject = Instantiate(_tournamentCounterPrefab, _tournamentCounterContainer, false);
            if (tournamentCounterGameObject == null) {
                return;
            }

            _tournamentCounterView = tournamentCounterGameObject.GetComponent<TournamentCounterView>();
        }

        /// <summary>
        /// Unlike SetInPromoNavButtonMode, this method shows the button after initialization only
        /// when showAfterInitialization is true. With the default of false, the button is created
        /// but not shown from here.
        /// </summary>
        public void SetInPromoNavButtonModeAfterReturn(bool showAfterInitialization = false) {
            var promoNavButtonGameObject = Instantiate(_promoNavButtonPrefab, _promoNavButtonContainer, false);
            if (promoNavButtonGameObject == null) {
                return;
            }

            _promoNavButtonMediator = promoNavButtonGameObject.GetComponent<PromotionalNavButtonMediator>();
            
            if (showAfterInitialization && _promoNavButtonMediator != null) {
                // Removing the handler before adding it keeps at most one subscription of it on
                // the mediator.
                _promoNavButtonMediator.Initialized -= OnPromoNavButtonInitialized;
                _promoNavButtonMediator.Initialized += OnPromoNavButtonInitialized;
            }
        }

        public void SetInPromoNavButtonMode() {
            var promoNavButtonGameObject = Instantiate(_promoNavButtonPrefab, _promoNavButtonContainer, false);
            if (promoNavButtonGameObject == null) {
                return;
            }

            _promoNavButtonMediator = promoNavButtonGameObject.GetComponent<PromotionalNavButtonMediator>();
            
            if (_promoNavButtonMediator != null) {
                _promoNavButtonMediator.Initialized -= OnPromoNavButtonInitialized;
                _promoNavButtonMediator.Initialized += OnPromoNavButtonInitialized;
            }
        }

        /// <summary>
        /// Unsubscribes first, so each subscription triggers at most one Show. If initialization
        /// failed, the button stays unshown.
        /// </summary>
        private void OnPromoNavButtonInitialized(bool success) {
            _promoNavButtonMediator.Initialized -= OnPromoNavButtonInitialized;
            if (!success) {
                return;
            }

            _promoNavButtonMediator.Show();
        }
        
        public void SetAnchoredPosition(Vector2 targetPosition) {
            _selfRectTransform.anchoredPosition = targetPosition;
        }

        #endregion

        #region Properties

        public Vector2 AnchoredPosition => _selfRectTransform.anchoredPosition;

        #endregion
        
        #region Private members

        [SerializeField] private RectTransform _promoNavButtonContainer;
        [SerializeField] private RectTransform _tournamentCounterContainer;
        [SerializeField] private GameObject _promoNavButtonPrefab;
        [SerializeField] private GameObject _tournamentCounterPrefab;
        private PromotionalNavButtonMediator _promoNavButtonMediator;
        private TournamentCounterView _tournamentCounterView;
        private RectTransform _selfRectTransform;

        #endregion
    }
}
