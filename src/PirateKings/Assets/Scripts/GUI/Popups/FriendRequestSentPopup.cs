/*
 * Declares an action popup type that adds no members and relies entirely on its base class.
 */
namespace PirateKings.Assets.Scripts.GUI.Popups
{
    public class FriendRequestSentPopup : AbstractActionPopup
    {
    }
}
