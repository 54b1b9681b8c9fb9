using PirateKings.GUI.Side_Menus;
using MideRel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PirateKings.Game.MyPirateAvatar.Controllers {
    using Wheel = global::Wheel;
    public class PirateCharacterClickOpenMyIslandsController : MonoBehaviour, IPointerClickHandler {

        private bool _myIslandsTutorialMode;
        private bool _isSpinning;

        void Start() {
            // Removing the handler before adding it keeps exactly one subscription per event, so
            // the spin flag is not toggled twice.
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnSpinStarterd;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd += OnSpinStarterd;

            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnFinishSpin;
            JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;
        }

        private void OnFinishSpin(WheelSegmentEconomy economy) {
            _isSpinning = false;
        }

        private void OnSpinStarterd(bool isFastSpin) {
            _isSpinning = true;
        }

        private void TurnOfTutorialHandClickAnimation() {
            // This expects the tutorial controller on the same GameObject.
            PirateCharacterMyIslandsTutorialController animator = GetComponent<PirateCharacterMyIslandsTutorialController>();
            animator.StopPlayingAnimation();
        }

        private void OpenMyIslandsPopup() {
            if (_myIslandsTutorialMode) {
                TurnOfTutorialHandClickAnimation();
                StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.ShowWithoutClaimMenu(false, -1f));
            } else {
                StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.Show(false, -1f));
            }

            // The notification flag is set at most once, and only while the collector is both
            // enabled and locked.
            if (JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled
                && JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked
                && !SaveManager.SawLockedIslandsNotification) {
                SaveManager.SawLockedIslandsNotification = true;
            }

            JellyServiceLocator.MainMenuInterface.HideSideMenuTab(true, SideMenuType.All);
        }

        public void TurnOnOpenMyIslandsTutorialMode() {
            _myIslandsTutorialMode = true;
        }

        public void TurnOffOpenMyIslandsTutorialMode() {
            _myIslandsTutorialMode = false;
        }

        private void OnDestroy() {
            // The wheel singleton can already be gone during teardown, so it is checked before the
            // handlers are detached.
            if (JellySingletonHolder<IWheel, Wheel>.Instance != null) {
                JellySingletonHolder<IWheel, Wheel>.Instance.OnSpinStarterd -= OnSpinStarterd;
                JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnFinishSpin;
            }
        }

        public void OnPointerClick(PointerEventData eventData) {
            // Clicks are ignored while the wheel is spinning, from spin start until the finish
            // event.
            if (_isSpinning) {
                return;
            }

            // The popup opens only once the tutorial has ended.
            if (TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.Ended) {
                return;
            }
            
            OpenMyIslandsPopup();
        }
    }
}
