/*
 * Shows the invite spin bonus on Start and, from InviteFriends, asks GUIManager to invite friends,
 * passing the string "nofriends".
 */
using MideRel.Utils;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook
{
    public class FacebookNoFriends : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _spinAmount;

        private void Start()
        {
            _spinAmount.text = JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted;
        }

        public void InviteFriends()
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.InviteFriends("nofriends");
        }
    }
}
