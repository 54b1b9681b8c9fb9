using System;
using System.Collections.Generic;
using System.Linq;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MatiesRequestsView : View
    {
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";

        public event Action InviteMoreButtonClicked;

        [SerializeField] private TextMeshProUGUI _totalRequestsText;
        [SerializeField] private GameObject _loadingGameObject;
        [SerializeField] private GameObject _noRequestsGameObject;
        [SerializeField] private GameObject _requestsListGameObject;
        [SerializeField] private MatiesRequestsListView _requestsListView;
        [SerializeField] private Animator _animator;

        private List<MatiesRequestViewData> _requests = new List<MatiesRequestViewData>();

        public void SetLoadingState() {
            _loadingGameObject.SetActive(true);
            _noRequestsGameObject.SetActive(false);
            _requestsListGameObject.SetActive(false);
        }

        public void InitializeRequestsList(List<MatiesRequestViewData> requests) {
            _requests = requests;
            _loadingGameObject.SetActive(false);
            _noRequestsGameObject.SetActive(requests.Count == 0);
            _requestsListGameObject.SetActive(requests.Count > 0);
            _requestsListView.Init(requests);
            RefreshTotalRequestsCountText();
        }

        public void RefreshTotalRequestsCountText() {
            int requestsCount = _requests.Count(request => !request.IsAnswered);
            _totalRequestsText.text = requestsCount + (requestsCount == 1 ? " Request" : " Requests");
        }

        public void OnInviteMoreBtn() {
            InviteMoreButtonClicked.SafeInvoke();
        }

        public void Close() {
            _animator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
        }
    }
}
