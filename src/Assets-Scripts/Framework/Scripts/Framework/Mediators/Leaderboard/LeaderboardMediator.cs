/*
 * Runs the leaderboard panel and its hand-off to visiting another player's island. Enabling hooks
 * the wood bar's ribbon and tab buttons and the add-matie event, then shows the list in
 * _selectedLeaderBoardType. A tab click either reopens the panel after an island visit or swaps
 * lists under an input lock. Clicking a row sets the selection to None and hides the panel while
 * the island is shown. Every close route resets the selection to Friends, logs the player's ranks
 * and returns to the wheel.
 */
using System.Collections;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using strange.extensions.mediation.impl;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Leaderboard;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.Services;
using PirateKings.Managers.Friends;
using PirateKings.Input;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Leaderboard
{
    public class LeaderboardMediator : Mediator
    {
        /// <summary>
        /// Sent with the close analytic; set on every real tab change and whenever a list is shown
        /// without a Facebook login.
        /// </summary>
        private bool _seenAllLists;
        InputLockObject _allInputLockObject;
        /// <summary>
        /// None means a player's island from the list is being visited; Friends is the starting
        /// value and is restored on every close.
        /// </summary>
        private LeaderBoardType _selectedLeaderBoardType = LeaderBoardType.Friends;

        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public LeaderboardView View { get; set; }

        [Inject]
        public LeaderboardDataManager LeaderboardDataManager { get; set; }

        [Inject]
        public OtherPlayerIslandManager OtherPlayerIslandManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            SubscribeToViewEvents();
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            SubscribeToTopWoodBarEvents();
            // The add-matie event is routed to the ribbon handler, so it closes the leaderboard.
            SubscribeToAddMatieClicked();
            StartCoroutine(ShowLeaderBoard(_selectedLeaderBoardType));
        }

        private void SubscribeToViewEvents()
        {
            View.LeaderBoardItemClicked += ShowPlayerIsland;
            View.CloseButtonClicked += CloseLeaderboard;
        }

        private void SubscribeToAddMatieClicked()
        {
            MideRel.JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnTopWoodBarRibbonButtonClicked;
            MideRel.JellyServiceLocator.GameplayEventBus.AddMatieClicked += OnTopWoodBarRibbonButtonClicked;
        }

        private void ShowPlayerIsland(SimplePlayer player, int itemIndex)
        {
            // Row clicks are ignored while any transition is running.
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning)
            {
                return;
            }
            TopWoodBar.SetAllToggleButtonsOff();
            // None marks the island visit, so a later tab click reshows the panel instead of
            // swapping lists, and a close only deactivates the GameObject.
            _selectedLeaderBoardType = LeaderBoardType.None;
            View.SetLeaderBoard(LeaderBoardType.None);
            if (TutorialManager.Instance != null)
            {
                TutorialManager.Instance.OnCloseLeaderboard();
            }
            StartCoroutine(View.HideContent(true));
            AnalyticsManager.LogLeaderboardViewIsland(player, itemIndex);
            OtherPlayerIslandManager.ShowIslandT(player, itemIndex);
            AchievementManager.OnVisitIsland();
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnSubscribeFromTopWoodBarEvents();
            MideRel.JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnTopWoodBarRibbonButtonClicked;
        }
        
        private void SubscribeToTopWoodBarEvents()
        {
            TopWoodBar.RibbonButtonClicked -= OnTopWoodBarRibbonButtonClicked;
            TopWoodBar.RibbonButtonClicked += OnTopWoodBarRibbonButtonClicked;
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
            TopWoodBar.WoodbarButtonClicked += TopWoodBarButtonClicked;
        }

        private void TopWoodBarButtonClicked(int buttonId)
        {
            // Button 0 maps to enum value 0 and every other id maps to value 1, so the tabs can
            // reach only two lists.
            LeaderBoardType selectedLeaderBoard = (LeaderBoardType)((buttonId == 0) ? 0 : 1);

            if (_selectedLeaderBoardType == selectedLeaderBoard)
            {
                return;
            }
            
            // Every real tab change counts toward having seen all lists.
            _seenAllLists = true;
            if (_selectedLeaderBoardType == LeaderBoardType.None)
            {
                // Coming back from an island visit, the panel is set active and the list is shown
                // directly, with the show sound, no hide step and no input lock.
                gameObject.SetActive(true);
                _selectedLeaderBoardType = selectedLeaderBoard;
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuShow);
                StartCoroutine(ShowLeaderBoard(selectedLeaderBoard));
            }
            else
            {
                _selectedLeaderBoardType = selectedLeaderBoard;
                StartCoroutine(SwitchLeaderBoard(selectedLeaderBoard));
            }
        }

        /// <summary>
        /// Locks all input from before the hide until the new list has finished showing, so no
        /// click lands while the lists are swapping.
        /// </summary>
        private IEnumerator SwitchLeaderBoard(LeaderBoardType leaderBoardType)
        {
            // lock all inputs
            _allInputLockObject = global::MideRel.JellyServiceLocator.InputManager.LockInput(
                    new InputLockRequest(InputMode.None, "LeaderBoard", "Showing LeaderBoard")
                );
            
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuChange);
            
            // The old list hides completely before the new one is set and shown.
            yield return View.HideContent(true);

            yield return ShowLeaderBoard(leaderBoardType);
            
            // unlock all inputs
            global::MideRel.JellyServiceLocator.InputManager.UnlockInput(_allInputLockObject);
        }

        private IEnumerator ShowLeaderBoard(LeaderBoardType leaderBoardType)
        {
            AnalyticsManager.LogLeaderboardOpen();

            // Without a Facebook login, the player counts as having seen all lists.
            if (!global::MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                _seenAllLists = true;
            }

            if (JellySingletonHolder<IslandNameView, IslandNameView>.Instance.IsOpen)
            {
                JellySingletonHolder<IslandNameView, IslandNameView>.Instance.Hide();
            }

            View.SetLeaderBoard(leaderBoardType);

            if (leaderBoardType == LeaderBoardType.Friends)
            {
                // An empty friends list shows the add-maties prompt, but the list is still set and
                // shown.
                if (FriendsManager.Friends.Count == 0)
                {
                    View.ShowAddMaties();
                }
            }
            else if (global::MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                // The tutorial's click animation plays only on the non-Friends list, and only with
                // a Facebook login.
                TutorialManager.Instance.ShowClickLeaderboardAnimation();
            }

            yield return View.ShowContent();
        }

        private void OnTopWoodBarRibbonButtonClicked()
        {
            CloseLeaderboard();
        }

        private void CloseLeaderboard()
        {
            //This is done in order to cancel the transition The TW prevents the user from wheel interaction while a transition is being executed
            CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));

            // After an island visit the content is already hidden, so the GameObject is just
            // deactivated; otherwise the view hides the list.
            if (_selectedLeaderBoardType == LeaderBoardType.None)
            {
                gameObject.SetActive(false);
            }
            else
            {
                StartCoroutine(View.HideContent(false));
            }

            _selectedLeaderBoardType = LeaderBoardType.Friends;
            LeaderboardData data = LeaderboardDataManager.LeaderboardData;
            // Ranks are logged only once leaderboard data has loaded; without it the close
            // analytic is skipped.
            if (data != null)
            {
                LeaderboardPosition leaderboardPosition = data.LeaderboardPosition;
                int globalRank = leaderboardPosition.GlobalPosition;
                int friendsRank = leaderboardPosition.FriendsPosition;
                AnalyticsManager.LogLeaderboardClose(globalRank, friendsRank, _seenAllLists);
            }

            if (TutorialManager.Instance != null)
            {
                TutorialManager.Instance.OnCloseLeaderboard();
            }

            // Runs on every close route, including the ribbon, the add-matie event and the view's
            // close button.
            OtherPlayerIslandManager.ReturnToWheel();
        }

        private void UnSubscribeFromTopWoodBarEvents()
        {
            TopWoodBar.RibbonButtonClicked -= OnTopWoodBarRibbonButtonClicked;
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
        }
    }
}
