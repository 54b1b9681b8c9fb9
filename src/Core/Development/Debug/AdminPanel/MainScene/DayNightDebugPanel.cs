/*
 * Debug panel that drives the scene's DayNightManager: it toggles test mode and sets the test hour
 * from a slider, echoing the value in a label.
 */
using PirateKings.Debug.AdminPanel.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.MainScene
{
    public class DayNightDebugPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _sliderTextValueText;

        private DayNightManager _dayNightManager;

        protected void OnEnable()
        {
            // Looked up on each enable, so a manager created later is found the next time the
            // panel is enabled.
            _dayNightManager = FindObjectOfType<DayNightManager>();
        }

        public void SetTestState(bool isTest)
        {
            _dayNightManager.IsTest = isTest;
        }

        public void SetTestHour(UnityEngine.UI.Slider slider)
        {
            _sliderTextValueText.text = "" + slider.value;
            _dayNightManager._testHour = slider.value;
        }
    }
}
