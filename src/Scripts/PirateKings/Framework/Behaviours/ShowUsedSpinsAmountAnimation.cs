/*
 * Switches between two text objects: the spins text in regular mode and the power-up text in
 * power-up mode. After either call, exactly one of the two is active.
 */
using PirateKings.Game.Events;
using TMPro;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	[RequireComponent(typeof(Animator))]
	public class ShowUsedSpinsAmountAnimation : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _spinsAmountText;

		[SerializeField]
		private TextMeshProUGUI _powerupAmountText;

		private Animator _animator;

		private Animator Animator
		{
			get
			{
				return _animator ?? (_animator = GetComponent<Animator>());
			}
		}

		public void SwitchToRegularMode()
		{
			_spinsAmountText.gameObject.SetActive(true);
			_powerupAmountText.gameObject.SetActive(false);
		}

		public void SwitchToPowerupMode()
		{
			_spinsAmountText.gameObject.SetActive(false);
			_powerupAmountText.gameObject.SetActive(true);
		}
	}
}
