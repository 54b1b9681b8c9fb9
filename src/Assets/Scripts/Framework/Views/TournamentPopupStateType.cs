/*
 * Lists the states a tournament popup can be in; Unknown, as value zero, is the default for unset
 * fields.
 */
namespace PirateKings.Framework.Views
{
    public enum TournamentPopupStateType
    {
        Unknown,
        LeaderboardLocked,
        LeaderboardOpen,
        ExplanationOpen,
        ClaimViewOpen
    }
}
