/*
 * Reads the tournament points that a server response reports for one detailed action type.
 */
using MideRel.Extensions;

using PirateKings.Framework.DataTypes.Tournaments;

using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Framework.Helpers
{
    public static class TournamentsHelper
    {
        public static bool TryGetTournamentPointsEarnedByActionType(BaseServerResponse response, TournamentActionDetalied action, out int points)
        {
            // The defaults are -1 points and false, and they are returned unchanged when there is
            // no player state or no tournaments data.
            points = -1;
            bool result = false;

            bool hasTournamentsData = response.PlayerState != null &&
                response.PlayerState.TournamentsData != null && response.PlayerState.TournamentsData.Length > 0;

            if (!hasTournamentsData)
            {
                return result;
            }

            foreach (var updateData in response.PlayerState.TournamentsData)
            {
                int earnedPoints = updateData.EarnedPoints;
                TournamentActionDetalied detalizedAction = updateData.DetailedAction;

                // The first entry with a matching action wins; later entries for the same action
                // are ignored.
                if (detalizedAction == action)
                {
                    points = earnedPoints;
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
