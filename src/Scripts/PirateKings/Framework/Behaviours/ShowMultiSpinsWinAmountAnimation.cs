/*
 * Shows a spins amount and plays its animation each time the gameplay event bus raises
 * MultipliedSpinsWin. Subscription starts in Start and ends in OnDestroy.
 */
using MideRel;
using PirateKings.Game.Events;
using TMPro;
using UnityEngine;

namespace PirateKings.Framework.Behaviours
{
	[RequireComponent(typeof(Animator))]
	public class ShowMultiSpinsWinAmountAnimation : MonoBehaviour
	{
		private const string PLAY_MULTIPLIED_SPINS_AMOUNT_TRIGGER_NAME = "playMultipliedSpinsAmount";

		[SerializeField]
		private TextMeshProUGUI _spinsAmountText;

		private Animator _animator;

		private Animator Animator
		{
			get
			{
				// The Animator component is looked up once and cached; RequireComponent ensures it
				// exists.
				return _animator ?? (_animator = GetComponent<Animator>());
			}
		}

		private void OnMultipliedSpinsWin(int spinsAmount)
		{
			// Positive amounts get a plus sign and others keep their own formatting. For example,
			// 5 shows "+5", 0 shows "0" and -3 shows "-3".
			var sign = spinsAmount > 0 ? "+" : string.Empty;
			var showSpinsAmountText = string.Format("{0}{1}", sign, spinsAmount);
			_spinsAmountText.gameObject.SetActive(true);
			_spinsAmountText.text = showSpinsAmountText;
			Animator.SetTrigger(PLAY_MULTIPLIED_SPINS_AMOUNT_TRIGGER_NAME);
		}

		private void Start()
		{
			SubscribeToGamePlayEvents();
		}

		private void OnDestroy()
		{
			UnsubscribeFromGameplayEvents();
		}

		public void SubscribeToGamePlayEvents()
		{
			// Removing the handler before adding it leaves exactly one subscription, even if this
			// public method is called more than once.
			JellyServiceLocator.GameplayEventBus.MultipliedSpinsWin -= OnMultipliedSpinsWin;
			JellyServiceLocator.GameplayEventBus.MultipliedSpinsWin += OnMultipliedSpinsWin;
		}

		public void UnsubscribeFromGameplayEvents()
		{
			JellyServiceLocator.GameplayEventBus.MultipliedSpinsWin -= OnMultipliedSpinsWin;
		}
	}
}
