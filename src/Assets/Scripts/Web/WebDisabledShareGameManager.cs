namespace MideRel.ShareGame {
    /// <summary>
    /// Disabled share game manager.
    /// </summary>
    public class WebDisabledShareGameManager : BaseShareGameManager {
        protected override bool ShareGameInternal(string title, string text) {
            return false;
        }
    }
}
