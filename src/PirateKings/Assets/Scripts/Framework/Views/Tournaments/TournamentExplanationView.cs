/*
 * Shows how points are earned in the current tournament, using one action panel or a list of
 * panels created from a prefab. Initialize must run first to store the points sprite that
 * SetExplanationView passes to every action panel. SetExplanationView maps each action type to an
 * icon through GetActionIconByType. The remaining-time panel is turned on only in the
 * multiple-action layout, receives text from UpdateEndDate, and is hidden again by
 * ShowCalculatingResultsView.
 */
using System.Collections.Generic;
using System.Linq;
using PirateKings.Framework.DataTypes.Tournaments;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
	public class TournamentExplanationView : MonoBehaviour
	{
		[SerializeField] private TournamentActionView _singleActionPanel;

		[SerializeField] private GameObject _multipleActionsPanel;
		[SerializeField] private RectTransform _multipleActionsParentTransform;
		[SerializeField] private TournamentActionView _tournamentActionMultiplieLayoutPrefab;

		[SerializeField] private GameObject _remainingTimePanel;
		[SerializeField] private TextMeshProUGUI _remainingTimeLabel;

		[SerializeField] private TextMeshProUGUI _calculatingResultsText;

		[SerializeField] private Sprite _stealIconImage;
		[SerializeField] private Sprite _attackIconImage;
		[SerializeField] private Sprite _goldenWedgeSprite;
		[SerializeField] private Image _singleActionTitlePointsImage;
		[SerializeField] private Image _multipleActionTitlePointsImage;

		/// <summary>
		/// Stays null until Initialize gets a non-null sprite; action panels then keep their own
		/// points icons.
		/// </summary>
		private Sprite _pointsIconSprite;

		public void Initialize(Sprite pointsIconImage)
		{
			// A null sprite leaves the stored sprite and both title images unchanged.
			if (pointsIconImage == null)
			{
				return;
			}

			_pointsIconSprite = pointsIconImage;
			_singleActionTitlePointsImage.sprite = pointsIconImage;
			_multipleActionTitlePointsImage.sprite = pointsIconImage;
		}

		public void SetExplanationView(IList<TournamentActionViewData> actionsViewData)
		{
			var actionsCount = actionsViewData.Count;

			// Both panels are hidden first, so an empty list leaves nothing visible.
			_singleActionPanel.gameObject.SetActive(false);
			_multipleActionsPanel.SetActive(false);

			if (actionsCount == 0)
			{
				return;
			}

			var hasSingleOption = actionsCount == 1;
			if (hasSingleOption)
			{
				// Single() works here because the count is exactly 1.
				var actionViewData = actionsViewData.Single();
				_singleActionPanel.gameObject.SetActive(true);
				_singleActionPanel.SetActionView(GetActionIconByType(actionViewData.ActionType), actionViewData, _pointsIconSprite);
			}
			else
			{
				_multipleActionsPanel.SetActive(true);

				foreach (var actionViewData in actionsViewData)
				{
					// Each action gets its own prefab instance under the parent, with
					// worldPositionStays set to false so the layout positions it.
					var actionViewInstance = Instantiate(_tournamentActionMultiplieLayoutPrefab, _multipleActionsParentTransform, false);
					actionViewInstance.SetActionView(GetActionIconByType(actionViewData.ActionType), actionViewData, _pointsIconSprite);
				}

				_remainingTimePanel.SetActive(true);
			}
		}

		public void UpdateEndDate(string formattedEndDate)
		{
			_remainingTimeLabel.text = formattedEndDate;
		}

		public void ShowCalculatingResultsView()
		{
			_remainingTimePanel.SetActive(false);
		}

		public void UpdateCalculatingResultsLabel(string text)
		{
			_calculatingResultsText.text = text;
		}

		/// <summary>
		/// Unknown types log an error and return null; SetActionView then keeps the panel's current
		/// main icon.
		/// </summary>
		private Sprite GetActionIconByType(TournamentActionType actionType)
		{
			switch (actionType)
			{
				case TournamentActionType.Attack:
					return _attackIconImage;

				case TournamentActionType.Steal:
					return _stealIconImage;

				case TournamentActionType.Golden:
					return _goldenWedgeSprite;

				default:
					Debugger.Log("Unknown tournament action type: " + actionType, Debugger.LogLevelType.Error);
					return null;
			}
		}
	}
}
