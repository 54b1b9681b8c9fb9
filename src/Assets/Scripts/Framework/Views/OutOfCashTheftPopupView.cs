/*
 * Popup telling the player their cash was stolen. It reports itself shown only when its fade-in
 * animator state exits, and SetText builds the message from a news item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    [RequireComponent(typeof(Animator))]
    public class OutOfCashTheftPopupView : BasePopupView
    {
        [SerializeField] private Text _text;

        private Animator _animator;

        protected override void Start()
        {
            base.Start();

            _animator = GetComponent<Animator>();
            // The fade-in state machine behaviour has to be on this Animator's controller; its
            // exit event is what reports the popup as shown.
            PopupFadeInBehaviour popupFadeInBehaviour = _animator.GetBehaviour<PopupFadeInBehaviour>();
            popupFadeInBehaviour.FadeInStateExit.AddListener(OnDialogFadeInEnded);
        }

        private void OnDialogFadeInEnded()
        {
            ReportPopupShown();
        }

        public void OnCloseClick()
        {
            ReportCloseClicked();
        }

        public void SetText(NewsItem theft)
        {
            // Falls back to the generic name string when there is no theft or no thief, and to an
            // amount of 0 when there is no steal data.
            string somebody = PirateKingStrings.SimpleTextPopup.SomeOne;
            if (theft != null && theft.ByWhom != null)
            {
                somebody = theft.ByWhom.Name;
            }

            long amount = 0;
            if (theft != null && theft.StealData != null)
            {
                amount = theft.StealData.StolenAmount;
            }

            // Thief name and amount are format arguments 0 and 1. "N0" adds group separators and
            // no decimals, so 1234567 becomes "1,234,567" in an English culture.
            _text.text = string.Format(PirateKingStrings.SimpleTextPopup.OutOfCashTheftText, somebody,
                amount.ToString("N0"));
        }
    }
}
