/*
 * Mediator that puts an icon view in tournament mode or promo nav button mode and slides it
 * sideways with the side menu. On register it listens for tutorial state changes and side menu
 * slide values. Once the tutorial reaches UnitAttack or later, it records the view's x position
 * and runs Initialize, which asks the tournament service for a tournament. Removal unsubscribes
 * everything.
 */
using MideRel;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.Tournaments;
using PirateKings.Framework.Views;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
	public class PromoOrTournamentIconMediator : Mediator
	{
		/// <summary>
		/// Anchored x the icon reaches when the side menu slide value is 1.
		/// </summary>
		private const float ICON_SCROLL_LEFT_ANCHORED_X_POSITION = 200.0f;
		[Inject]
		public TutorialManager					TutorialManager				{ get; set; }
		[Inject]
		public ITournamentsService				TournamentsService			{ get; set; }
		[Inject]
		public PromoOrTournamentIconView		View						{ get; set; }	
		[Inject]
		public TournamentClaimedReturnCrmNavSignal	ReturnCrmNavSignal		{ get; set; }

		/// <summary>
		/// Stays 0 until the tutorial reaches UnitAttack, so earlier slides move the icon from x 0.
		/// </summary>
		private float _viewInitialXPosition;
		/// <summary>
		/// Never reset, so any state other than Ended seen once makes Initialize skip the
		/// tournament lookup.
		/// </summary>
		private bool _wasInTutorial;

		public override void OnRegister()
		{
			SubscribeToTutorialEvents();
			SubscribeToMainMenuEvents();
			base.OnRegister();
		}

		public override void OnRemove()
		{
			UnsubscribeFromEvents();
			UnsubscribeFromTournamentEvents();
			base.OnRemove();
		}

		private void SubscribeToTutorialEvents()
		{
			// Removing before adding keeps a repeated subscribe from attaching the handler twice.
			JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
			JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
		}

		private void SubscribeToMainMenuEvents()
		{
			JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged -= OnSideMenuSlideValueChanged;
			JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged += OnSideMenuSlideValueChanged;
		}

		private void SubscribeToTournamentsEvents()
		{
			ReturnCrmNavSignal.AddListener(OnReturnCrmNavButtonRequestReceived);
		}
		
		private void UnsubscribeFromTournamentEvents()
		{
			ReturnCrmNavSignal.RemoveListener(OnReturnCrmNavButtonRequestReceived);
		}
		
		private void UnsubscribeFromEvents()
		{
			JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
			JellyServiceLocator.MainMenuInterface.SideMenuSlideValueChanged -= OnSideMenuSlideValueChanged;
		}

		private void OnTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState)
		{
			if (newState != TutorialManager.TutorialState.Ended)
			{
				_wasInTutorial = true;
			}
			// Depends on enum order, so states declared before UnitAttack are ignored.
			if (newState < TutorialManager.TutorialState.UnitAttack)
				return;
			
			_viewInitialXPosition = View.AnchoredPosition.x;
			Initialize();
		}

		private void OnSideMenuSlideValueChanged(float normalizedSlideValue)
		{
			var pos = View.AnchoredPosition;
			// Example: start x 50 and slide 0.5 give 50 + (200 − 50) × 0.5 = 125.
			float x = Mathf.Lerp(_viewInitialXPosition, ICON_SCROLL_LEFT_ANCHORED_X_POSITION, normalizedSlideValue);
			pos.x = x;
			View.SetAnchoredPosition(pos);
		}
		
		private void OnReturnCrmNavButtonRequestReceived()
		{
			// Detaching first makes the switch back to promo mode happen at most once.
			UnsubscribeFromTournamentEvents();
			View.SetInPromoNavButtonModeAfterReturn(true);
		}

		private void Initialize()
		{
			if (_wasInTutorial)
			{
				View.SetInPromoNavButtonMode();
				return;
			}
			
			TournamentsService.GetFirstTournament()
				.Catch (e =>
				{
					Debugger.Log("Failed to get tournament", Debugger.LogLevelType.Log);
					View.SetInPromoNavButtonMode();
				})
				.Done(t =>
				{
					if (t != null)
					{
						// The return signal only matters while a tournament is shown.
						SubscribeToTournamentsEvents();
						View.SetInTournamentsMode();
					}
					else
					{
						View.SetInPromoNavButtonMode();	
					}
					
				});
		}
		
		
	}
}
