/*
 * Runs the send-gifts page, where the player picks a gift box, then picks friends, then sends.
 * Registration wires up the view's events and the bus's screen-closed report, then fills in the
 * gift boxes and the friend list. _selectedGiftBox carries the chosen box from OnGiftSelected to
 * OnSendGiftsClicked, and ResetView clears it. While the page is enabled, the wood bar ribbon
 * either steps back from friend selection to gift selection or closes the screen. The add-matie
 * event returns to gift selection and closes the page half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using UnityEngine;
using MideRel;
using PirateKings.Framework.Services;
using PirateKings.Managers.Caching;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using Web_Service.ServerObjects.DataObjects;
using Web_Service.ServerObjects.Responses;
using PirateKings.Managers.Gifting;
using PirateKings.Game.Events;
using PirateKings.Managers.Friends;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Gifting
{
	public class SendGiftsMediator : Mediator
	{
		[Inject]
		public ITopWoodBar TopWoodBar { get; set; }
		
		[Inject]
		public SendGiftsView View { get; set; }

		[Inject]
		public IGiftingManager GiftingManager { get; set; }

		[Inject]
		public IFileCacheManager FileCacheManager { get; set; }

		[Inject]
		public IInjectionBinder InjectionBinder { get; set; }

		[Inject]
		public IGiftingEventBus GiftingEventBus { get; set; }

		[Inject]
		public ICoroutineService CoroutineService { get; set; }

		[Inject]
		public IFriendsManager FriendsManager { get; set; }

		/// <summary>
		/// Null until a gift is picked and again after each ResetView; OnSendGiftsClicked reads its
		/// Id, so a gift must be selected before sending.
		/// </summary>
		private GiftBoxData _selectedGiftBox;
		
		public override void OnRegister()
		{
			base.OnRegister();
			View.GiftSelected += OnGiftSelected;
			View.SendGiftsClicked += OnSendGiftsClicked;
			View.GiftsSentMessageEnded += OnGiftsSentMessageEnded;
			// Stays hooked until OnRemove, not only while enabled, so a close report clears the
			// selection even when the page is hidden.
			GiftingEventBus.GiftsScreenClosed += OnGiftsScreenClosed;
			SetGiftBoxes();
			SetFriends();
		}

		private void OnGiftsScreenClosed()
		{
			ResetView();
		}

		private void OnGiftsSentMessageEnded(bool hasFriendsToSend)
		{
			// While friends remain to be gifted, the player stays on the friend list and the
			// current selection is kept.
			if (hasFriendsToSend)
			{
				return;
			}

			ResetView();
			// With nobody left to gift, unclaimed gifts send the player to the collect page;
			// otherwise the page and the wood bar close.
			if (GiftingManager.HasUnclaimedGifts)
			{
				// If no more friends available for gifting, we report, so the gifting button is in the collect state
				GiftingEventBus.ReportGiftsSentAndShouldGoToClaimScreen();
			}
			else
			{
				View.Close();
				CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
			}
		}

		public override void OnEnabled()
		{
			base.OnEnabled();
			TopWoodBar.RibbonButtonClicked += OnWoodBarRibbonClicked;
			// Removing before adding keeps a single subscription across repeated enables.
			MideRel.JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnAddMatieClicked;
			MideRel.JellyServiceLocator.GameplayEventBus.AddMatieClicked += OnAddMatieClicked;
		}

		public override void OnDisabled()
		{
			base.OnDisabled();
			TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
			MideRel.JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnAddMatieClicked;
			// OnGiftSelected lowers the ribbon, so it is set back to Close whenever the page is
			// disabled.
			TopWoodBar.SetRibbonState(TopWoodBarRibbonState.Close);
		}

		private void OnSendGiftsClicked(List<string> friendIds)
		{
			GiftingManager.SendGift(_selectedGiftBox.Id, friendIds);
		}

		private void SetFriends()
		{
			// The empty state is decided by FriendsManager's friend count, while the list actually
			// shown comes from the gifting manager.
			if (FriendsManager.Friends.Count == 0)
			{
				View.ShowNoFriends();
			}
			else
			{
				var allFriends = GiftingManager.GetAllFriends();
				View.SetFriends(allFriends);
			}
		}

		private void SetGiftBoxes()
		{
			var giftBoxes = GiftingManager.GetGiftBoxes();
			View.SetGiftBoxes(giftBoxes);

			int giftCount = giftBoxes.Count;
			for (int i = 0; i < giftCount; i++)
			{
				GiftBoxData giftBox = giftBoxes[i];
				// Each box gets its own loader from the binder, and the loop index travels with
				// the request, so OnImageLoaded puts each sprite in the matching slot whatever
				// order the loads finish in.
				var image = InjectionBinder.GetInstance<GiftBoxImageLoader>();
				image.LoadImageData(i, giftBox.ImageURL, OnImageLoaded);
			}
		}

		private void OnImageLoaded(Sprite image, int giftIndex)
		{
			View.SetGiftImage(giftIndex, image);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			GiftingEventBus.GiftsScreenClosed -= OnGiftsScreenClosed;
		}

		private void OnAddMatieClicked()
		{
			StartCoroutine(OnAddMatieClickedInternal());
		}

		private IEnumerator OnAddMatieClickedInternal()
		{
			// Goes back to gift selection at once, then waits half a second of scaled time before
			// closing the page and the wood bar.
			GoToSelectGiftView();
			yield return new WaitForSeconds(0.5f);
			Close();
		}

		private void OnWoodBarRibbonClicked()
		{
			// The selection is cleared before State is read. From friend selection the ribbon
			// steps back to the gift list; from any other state it closes the screen.
			ResetView();
			if (View.State == SendGiftsViewState.FriendSelection)
			{
				GoToSelectGiftView();
			}
			else
			{
				Close();
			}
		}

		private void GoToSelectGiftView()
		{
			View.GoToSelectGiftView();
			TopWoodBar.SetRibbonState(TopWoodBarRibbonState.Close);
		}

		private void Close()
		{
			View.Close();
			CoroutineService.StartCoroutine(TopWoodBar.Close(string.Empty));
			// Unlike the close path in OnGiftsSentMessageEnded, this one also logs the
			// screen-close analytic.
			AnalyticsManager.LogGiftScreenClose();
		}

		private void ResetView()
		{
			_selectedGiftBox = null;
			View.Reset();
		}

		private void OnGiftSelected(int giftIndex)
		{
			// The index comes from view slots that were filled from GetGiftBoxes in the same
			// order, so both lists must still line up; an index outside the list throws.
			List<GiftBoxData> giftBoxes = GiftingManager.GetGiftBoxes();
			_selectedGiftBox = giftBoxes[giftIndex];
			AnalyticsManager.LogGiftSendScreenOpen(_selectedGiftBox.Id);
			TopWoodBar.SetRibbonState(TopWoodBarRibbonState.Down);
		}
	}
}
