/*
 * Shows a tutorial popup with two alternative content panels, one for when the feature is off
 * (with an unlock message) and one for when it is on, and each panel shows a seconds count. A
 * controller calls one of the Switch methods to pick the panel and fill its text. It listens to
 * GotItButtonClick, and the close button reports through the base CloseClicked event.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class AutoSpinTutorialPopupView : BasePopupView
    {
        #region Event related fields

        public event Action GotItButtonClick;

        #endregion

        #region Scene content references

        [SerializeField] private GameObject _featureOffContent;
        [SerializeField] private GameObject _featureOnContent;

        [SerializeField] private Text _featureOnSecondsCountText;
        [SerializeField] private Text _featureOffSecondsCountText;
        [SerializeField] private Text _unlockMessageText;

        #endregion

        #region UGUI handlers

        public void OnClosePopupButtonClick()
        {
            ReportCloseClicked();
        }
        
        public void GotItButtonClicked()
        {
            GotItButtonClick.SafeInvoke();
        }

        #endregion

        #region Feature views toggle

        /// <summary>
        /// Activating one panel and deactivating the other leaves exactly one visible; ignitionTime
        /// is shown as plain integer text, so 5 becomes "5".
        /// </summary>
        public void SwitchToFeatureOffView(string unlockMessage, int ignitionTime)
        {
            _featureOffContent.SetActive(true);
            _featureOnContent.SetActive(false);

            _featureOffSecondsCountText.text = ignitionTime.ToString();
            _unlockMessageText.text = unlockMessage;
        }

        public void SwitchToFeatureOnView(int ignitionTime)
        {
            _featureOffContent.SetActive(false);
            _featureOnContent.SetActive(true);

            _featureOnSecondsCountText.text = ignitionTime.ToString();
        }

        #endregion
    }
}
