// Stand-in for the Android share sheet (a device feature): the message is logged as shared.
using MideRel.Utils;

namespace MideRel.ShareGame
{
    public class AndroidShareGameManager : BaseShareGameManager
    {
        protected override bool ShareGameInternal(string title, string text)
        {
            Debugger.Log(string.Format("ShareGame: Android share sheet [{0}] {1}", title, text));
            return true;
        }
    }
}
