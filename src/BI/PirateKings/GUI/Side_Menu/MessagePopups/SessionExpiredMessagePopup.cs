/*
 * Message popup whose show step always succeeds, with no setup and ignoring any parameters.
 */
using PirateKings.GUI.Side_Menu.MessagePopups;
using UnityEngine;

namespace PirateKings.GUI.Side_Menu.MessagePopups
{
    public class SessionExpiredMessagePopup : AbstractMessagePopup
    {
        protected override bool InternalShow(params object[] param)
        {
            return true;
        }
    }
}
