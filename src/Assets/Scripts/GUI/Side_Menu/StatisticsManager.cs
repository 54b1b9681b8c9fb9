/*
 * Caches statistics from the CKM client and fetches them again only once the last stored update is
 * at least _minUpdateTimeMinutes old. Show requests a refresh by callback but renders whatever is
 * cached right away. ButtonGuiShowStatisticsPopup instead shows a loading icon, waits for the
 * response, and opens the screen through GUIManager. Both callbacks store results through
 * UpdateStatistics, which also restarts the timer.
 */
using System;
using MideRel;
using PirateKings.GUI.Darkbackground;
using UnityEngine;

namespace Assets.Scripts.GUI.Side_Menu
{
    public class StatisticsManager : JellySingleton<StatisticsManager, StatisticsManager>
    {
        [SerializeField]
        private StatisticsPopup _statisticsView;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first ShouldUpdateData check always passes.
        /// </summary>
        private DateTime _lastUpdateTime;

        [SerializeField]
        private float _minUpdateTimeMinutes = 2f;

        public Statistics StatisticsData { get; private set; }

        public override void Init()
        {

        }

        public void Show()
        {
            if (ShouldUpdateData())
            {
                CKMClient ckmClient = JellyServiceLocator.CkmClient;
                ckmClient.GetStatistics(OnGotNewStatistics);
            }

            _statisticsView.UnsubscribeFromBackButton();
            _statisticsView.Show(StatisticsData);
        }

        private bool ShouldUpdateData()
        {
            // An update 90 seconds ago gives 1.5 minutes, which is below the default 2, so the
            // cache is reused; from 2.0 minutes on, a fetch is made.
            return (DateTime.Now - _lastUpdateTime).TotalMinutes >= _minUpdateTimeMinutes;
        }

        public void Hide()
        {
            _statisticsView.Hide();
        }

        public void ButtonGuiShowStatisticsPopup()
        {
            if (ShouldUpdateData())
            {
                LoadingIcon.Instance.Show();
                CKMClient ckmClient = JellyServiceLocator.CkmClient;
                ckmClient.GetStatistics(OnGotNewStatisticsAvatar);
            }
            else
            {
                GUIManager.Instance.ShowStatistics();
            }
        }

        private void OnGotNewStatistics(GetStatisticsResponse getStatisticsResponse)
        {
            // Invalid or failed responses leave both the cache and the timer unchanged, so the
            // next check asks the server again.
            if (!getStatisticsResponse.IsValid || getStatisticsResponse.IsConnectionFailure) return;

            UpdateStatistics(getStatisticsResponse.Statistics);
        }

        private void OnGotNewStatisticsAvatar(GetStatisticsResponse getStatisticsResponse)
        {
            LoadingIcon.Instance.Hide();
            if (!getStatisticsResponse.IsValid || getStatisticsResponse.IsConnectionFailure)
            {
                // On failure the statistics screen is not opened; only the dark background is
                // cleared.
                StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));
            }
            else
            {
                UpdateStatistics(getStatisticsResponse.Statistics);
                GUIManager.Instance.ShowStatistics();
            }
        }

        public void UpdateStatistics(Statistics stats)
        {
            // The timer is set only when data is stored, not when it is requested, so a failed
            // request leaves ShouldUpdateData true.
            _lastUpdateTime = DateTime.Now;
            StatisticsData = stats;
        }
    }
}
