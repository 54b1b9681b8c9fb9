using System.Collections;
using System.Collections.Generic;
using PirateKings.Assets.Framework.Views.Abstract;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class FriendsConnectView : View, ITopWoodBarContent
    {
        private const string CONTENT_OPEN_STATE_NAME = "ContentOpen";
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";

        [SerializeField] private Sprite _woodBarFriendsIcon;
        [SerializeField] private MyMatiesView _myMatiesPrefab;
        [SerializeField] private MatiesRequestsView _matiesRequestsPrefab;

        private MyMatiesView _myMaties;
        private MatiesRequestsView _matiesRequests;
        private Animator _contentAnimator;

        public string OpeningSource { get; set; }

        public Sprite TopWoodBarIcon
        {
            get { return _woodBarFriendsIcon; }
        }

        public List<TopWoodBarButtonData> Buttons { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            Buttons = new List<TopWoodBarButtonData>
            {
                new TopWoodBarButtonData() {IsPressed = true, Text = "MY MATEYS"},
                new TopWoodBarButtonData() {IsPressed = false, Text = "REQUESTS"}
            };
        }

        public void SetContent(WoodBarDoableViewType contentType)
        {
            MonoBehaviour content;
            if (contentType == WoodBarDoableViewType.Left)
            {
                _myMaties = _myMaties ?? Instantiate(_myMatiesPrefab, transform, false);
                content = _myMaties;
            }
            else
            {
                _matiesRequests = _matiesRequests ?? Instantiate(_matiesRequestsPrefab, transform, false);
                content = _matiesRequests;
            }

            Buttons[0].IsPressed = contentType == WoodBarDoableViewType.Left;
            Buttons[1].IsPressed = contentType == WoodBarDoableViewType.Right;
            content.gameObject.SetActive(true);
            _contentAnimator = content.GetComponent<Animator>();
        }

        public IEnumerator HideContent(bool stayActive = false)
        {
            _contentAnimator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            yield return null;
            var clipLength = _contentAnimator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
            _contentAnimator.gameObject.SetActive(stayActive);
        }

        public IEnumerator ShowContent()
        {
            gameObject.SetActive(true);
            _contentAnimator.SetTrigger(CONTENT_OPEN_STATE_NAME);
            yield return null;
            var clipLength = _contentAnimator.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(clipLength);
        }
    }
}
