using MideRel.Utils;

namespace MideRel.ShareGame
{
    public abstract class BaseShareGameManager : IShareGameManager
    {
        public bool ShareMessage(string title, string text)
        {
            bool isShared = ShareGameInternal(title, text);

            if (!isShared)
            {
                Debugger.Log("ShareGame: sharing is not available", Debugger.LogLevelType.Warn);
            }

            return isShared;
        }

        protected abstract bool ShareGameInternal(string title, string text);
    }
}
