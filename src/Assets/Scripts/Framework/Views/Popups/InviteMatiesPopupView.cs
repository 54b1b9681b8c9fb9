/*
 * Popup for inviting friends. It shows the player's share code and turns button clicks into events
 * for outside handlers.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    public class InviteMatiesPopupView : BasePopupView
    {
        [SerializeField] 
        private TextMeshProUGUI _myCode;
        
        [SerializeField]
        private GameObject _codeArea;
        
        public event Action FacebookButtonClicked;
        public event Action<ShareMyCodeButtonType> ShareMyCodeClicked;
        public event Action AddFriendByCodeClicked;

        public void FacebookButtonClickedFromUI()
        {
            FacebookButtonClicked.SafeInvoke();
        }

        public void ShareMyCodeClickedFromUI(string buttonId)
        {
            // buttonId must spell a ShareMyCodeButtonType member name exactly (case-sensitive);
            // otherwise Enum.Parse throws before the event is raised.
            var buttonType = (ShareMyCodeButtonType) Enum.Parse(typeof(ShareMyCodeButtonType), buttonId);
            ShareMyCodeClicked.SafeInvoke(buttonType);
        }

        public void AddFriendByCodeClickedFromUI()
        {
            AddFriendByCodeClicked.SafeInvoke();
            AnalyticsManager.LogAddFriendByCodeClicked();
        }

        public void CloseButtonClickedFromUI()
        {
            ReportCloseClicked();
        }

        public void SetShareCode(string shareCode)
        {
            if(string.IsNullOrEmpty(shareCode))
            {
                // With no code, the whole code area is hidden and the code text is not touched.
                _codeArea.SetActive(false);
            }
            else
            {
                // A dash splits the code in the middle: "ABCD1234" becomes "ABCD-1234", and a
                // 7-character code gets 3 characters before the dash.
                _myCode.text = shareCode.Insert(shareCode.Length / 2, "-");
            }
        }
    }
}
