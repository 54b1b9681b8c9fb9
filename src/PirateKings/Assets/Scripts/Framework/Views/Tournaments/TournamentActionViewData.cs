/*
 * Turns a TournamentAction into the parallel description and reward arrays that
 * TournamentActionView displays.
 */
using System.Linq;
using PirateKings.Framework.DataTypes.Tournaments;

namespace PirateKings.Framework.Views
{
	public class TournamentActionViewData
	{
		/// <summary>
		/// False for instances made from null or empty input; those leave ActionOptionsCount at 0
		/// and both arrays null.
		/// </summary>
		public bool IsValid { get; private set; }
		public TournamentActionType ActionType { get; private set; }
		public int ActionOptionsCount { get; private set; }
		public string[] ActionDescriptions { get; private set; }
		public int[] ActionRewardPoints { get; private set; }

		private TournamentActionViewData(TournamentActionType actionType, string[] actionDesctiptions, int[] rewardPoints)
		{
			ActionType = actionType;
			// The option count comes from the description array, which always has the same length
			// as the rewards array.
			ActionOptionsCount = actionDesctiptions.Length;
			ActionDescriptions = actionDesctiptions;
			ActionRewardPoints = rewardPoints;
			IsValid = true;
		}
		
		private TournamentActionViewData(bool isValid)
		{
			IsValid = isValid;
		}
		
		public static TournamentActionViewData Create(TournamentAction tournanetAction)
		{
			// A null action, null ActionInfo or empty ActionInfo all give the invalid instance.
			if (tournanetAction == null || tournanetAction.ActionInfo == null ||tournanetAction.ActionInfo.Count <= 0)
			{
				return new TournamentActionViewData(isValid: false);
			}
			
			var descriptions = tournanetAction.ActionInfo;
			// Each ActionInfo entry fills the same index in both arrays; two entries give a count
			// of 2 and the two-option layout.
			var desciptionsArray = descriptions.Select(ai => ai.Description).ToArray();
			var rewardsArray = descriptions.Select(ai => ai.Amount).ToArray();
			return new TournamentActionViewData(tournanetAction.ActionType, desciptionsArray, rewardsArray);
		}
	}
}
