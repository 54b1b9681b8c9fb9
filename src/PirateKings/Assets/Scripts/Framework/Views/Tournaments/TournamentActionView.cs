/*
 * Fills one tournament action panel from a TournamentActionViewData. SetActionView picks the
 * one-option or two-option layout from the option count, writes descriptions and reward points
 * from the matching array indexes, and then sets the action icon and the points icons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PirateKings.Framework.Views
{
	public class TournamentActionView : MonoBehaviour
	{
		[SerializeField] private Image _actionIconImage;
		[SerializeField] private Image _actionIconImageAdditional;
		[SerializeField] private Image _oneActionPointsIconImage;
		[SerializeField] private Image _twoActionsPointsIconImage1;
		[SerializeField] private Image _twoActionsPointsIconImage2;

		[SerializeField] private GameObject _singleOptionContainer;
		[SerializeField] private TextMeshProUGUI _actionDescriptionText;
		[SerializeField] private TextMeshProUGUI _actionRewardPointsText;

		[SerializeField] private GameObject _twoOptionsContainer;
		[SerializeField] private TextMeshProUGUI _actionDescription1;
		[SerializeField] private TextMeshProUGUI _actionDescription2;
		[SerializeField] private TextMeshProUGUI _actionRewardPoints1;
		[SerializeField] private TextMeshProUGUI _actionRewardPoints2;

		/// <summary>
		/// Counts other than 1 or 2 leave both containers and their texts unchanged. The action
		/// icon is only replaced when a sprite is given. The points sprite goes to all three point
		/// images whichever layout is active, so both layouts stay consistent.
		/// </summary>
		public void SetActionView(Sprite actionIconImage, TournamentActionViewData actionViewData, Sprite pointsIconImage)
		{
			var optionsCount = actionViewData.ActionOptionsCount;
			switch (optionsCount)
			{
				case 1:
					SetSingleOptionView(actionViewData);
					break;
				
				case 2:
					SetTwoOptionsView(actionViewData);
					break;
			}

			if (actionIconImage != null)
			{
				_actionIconImage.sprite = actionIconImage;
			}
			
			// This image is optional in the prefab, so it is only set when it is assigned.
			if (_actionIconImageAdditional != null)
			{
				_actionIconImageAdditional.sprite = actionIconImage;
			}
			
			if (pointsIconImage != null)
			{
				_oneActionPointsIconImage.sprite = pointsIconImage;
				_twoActionsPointsIconImage1.sprite = pointsIconImage;
				_twoActionsPointsIconImage2.sprite = pointsIconImage;
			}
		}

		/// <summary>
		/// Needs at least one entry in both ActionDescriptions and ActionRewardPoints.
		/// </summary>
		private void SetSingleOptionView(TournamentActionViewData actionViewData)
		{
			_singleOptionContainer.SetActive(true);
			_twoOptionsContainer.SetActive(false);

			_actionDescriptionText.text = actionViewData.ActionDescriptions[0];
			_actionRewardPointsText.text = actionViewData.ActionRewardPoints[0].ToString();
		}

		/// <summary>
		/// Reads indexes 0 and 1, so both arrays need two entries; the Create factory builds them
		/// in pairs from the same list.
		/// </summary>
		private void SetTwoOptionsView(TournamentActionViewData actionViewData)
		{
			_singleOptionContainer.SetActive(false);
			_twoOptionsContainer.SetActive(true);

			_actionDescription1.text = actionViewData.ActionDescriptions[0];
			_actionDescription2.text = actionViewData.ActionDescriptions[1];

			_actionRewardPoints1.text = actionViewData.ActionRewardPoints[0].ToString();
			_actionRewardPoints2.text = actionViewData.ActionRewardPoints[1].ToString();
		}
	}
}
