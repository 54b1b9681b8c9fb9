/*
 * Shows a popup listing the player's Facebook friends who have not yet been invited, lets the
 * player mark them one by one, all at once or automatically up to a cap, and sends the invites.
 * When nobody is left to invite, it requests and shows an invite-all gift. Init builds the
 * candidate list from the invitable friends, minus the names saved as already invited. Show picks
 * one of three layouts and builds the list and filter the first time they are needed. SendClicked
 * passes the marked friends' scoped ids to Facebook, and InviteCallback removes the sent ones,
 * saves their names and updates the shared counters. Input stays locked while the popup fades in
 * and out, and OnCloseComplete brings back the menus that Show hid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System;
using MideRel.Facebook.DataTypes.Json;
using MideRel.Logs;
using MideRel;
using PirateKings.Input;

public class InvitePopup : JellySingleton<InvitePopup, InvitePopup>
{
	/// <summary>
	/// Upper limit for TotalMarkedFriendCount: BeforeFriendMarkingChanged refuses to mark more at
	/// this count, and MarkMaxFriends stops here.
	/// </summary>
	private const int MAX_SELECTED_FRIENDS = 5000;

	public InviteItem InviteItemPrefab;

	public tk2dSprite ContentSprite;

	[SerializeField]
	private GameObject _contentPivot;

	[SerializeField]
	private int _backgroundSortLayer;

	[SerializeField]
	private GameObject _filterSectionContainer;

	[SerializeField]
	private bool _displayScrollbarInEditor;

	[SerializeField]
	private UnityEngine.UI.Button _selectAllButton;

	[SerializeField]
	private UnityEngine.UI.Button _selectNoneButton;

	[SerializeField]
	private InputField _listFilterTextInput;

	[SerializeField]
	private Text _visibleInputText;

	[SerializeField]
	private Text _bottomRewardText;

	[SerializeField]
	private Text _selectedFriendsText;

	[SerializeField]
	private Text _selectedAmount;

	[SerializeField]
	private Text _noFriendsText;

	[SerializeField]
	private Text _collectButtonText;

	[SerializeField]
	private Text _spinAmount;

	[SerializeField]
	private Text _inviteAllText;

	[SerializeField]
	private Text _receiveMoreText;

	[SerializeField]
	private GameObject _collectButton;

	[SerializeField]
	private Button _inviteButton;

	public tk2dSprite ProgressFiller;

	public exSpriteFont GiftSpinAmount;

	public GameObject Gift;

	public GameObject GiftText;

	public GameObject AlreadySentText;

	public GameObject ComeBackText;

	public GameObject Present;

	public GameObject TopBar;

	public GameObject LargeBubbleFx;

	public GameObject SmallBubbleFx;

	public ParticleSystem PresentFx;

	public Collider MiddleCollider;

	public PirateKings.GUI.Scrollbar Scrollbar;

	/// <summary>
	/// Holder created by InitContentPivot; Show adds the list and filter components to it the first
	/// time it builds the list.
	/// </summary>
	private Transform _content;

	private bool _isDragging;

	private float _itemGrossHeight;

	private float _lastDelta;

	private float _lastDragYPos;

	private float _maxDrag;

	/// <summary>
	/// Invitable friend count taken at each Show; it is the denominator of the progress bar and is
	/// compared with _invitedFriends in Close for analytics.
	/// </summary>
	private int _originalFriendAmount;

	private bool _scrollVelocityOn;

	/// <summary>
	/// Starts at the number of saved invited names in Init and grows by each sent batch in
	/// InviteCallback; it is the numerator of the progress bar.
	/// </summary>
	private int _invitedFriends;

	private int _markedFriends;

	private List<InviteDataObject> _usersToInvite;

	private ScaleTween _scaleTween;

	private GUIFader _guiFader;

	/// <summary>
	/// Cleared by ClearFriendsListItems so the next Show in the selection layout rebuilds the list
	/// from current data.
	/// </summary>
	private bool _isPopulated;

	/// <summary>
	/// Friends still to invite; InviteCallback removes sent entries by name, and the list is sorted
	/// by name before each filter rebuild.
	/// </summary>
	private List<InviteDataObject> _filteredNonPlayingFriends;

	private ShakingObject _shakingPresent;

	private float _contentPosY;

	private float _maxContentPosY;

	private float _absoluteY;

	private bool _initializedScrollbar;

	private int _maxSelectedFriends;

	private ListItemContainer2 _list;

	private ItemListFilter _listFilter;

	/// <summary>
	/// Set once Show gets past its permission checks and cleared in OnCloseComplete, so Show
	/// ignores calls while the popup is open or closing.
	/// </summary>
	private bool _isShowing;

	private AnalyticsManager.ExtraData _buttonUsedToOpenPopup;

	/// <summary>
	/// Only one input lock is held at a time; each stage unlocks the previous lock before taking
	/// the next.
	/// </summary>
	private InputLockObject _inputLock;

	private PopupTrigger _popupTrigger;

	public float TweenTime = 0.5f;

	public float ItemVerticalSpacing = 10f;

	public float MaxFillerScaleWithPresent = 18.85f;

	public float MaxFillerScaleWithoutPresent = 19.8f;

	public bool IsOpen { get; private set; }

	/// <summary>
	/// Kept equal to the number of isMarked entries by the mark helpers and
	/// BeforeFriendMarkingChanged; reduced by the sent count in InviteCallback.
	/// </summary>
	public int TotalMarkedFriendCount { get; private set; }

	/// <summary>
	/// True when the server reports the bonus as received or when no candidates remain; before Init
	/// builds the list, a null list counts as zero and this returns true.
	/// </summary>
	public bool DidInviteAll
	{
		get
		{
			int nonPlayingFriendCount = 0;
			if (_filteredNonPlayingFriends != null)
			{
				nonPlayingFriendCount = _filteredNonPlayingFriends.Count;
			}
			return LoginResponseContainer.LoginResponse.DidReceiveInviteBonus || nonPlayingFriendCount == 0;
		}
	}

	private void Start()
	{
		// The Android close-popup event reaches OnCloseEvent, which closes the popup only while it
		// is open.
		JellyServiceLocator.AndroidInput.OnClosePopup += OnCloseEvent;
		UnityEngine.Object.Destroy(Scrollbar.gameObject);
		Scrollbar = null;
	}

	private bool OnCloseEvent()
	{
		// Returns true only when it closed the popup, so the event is treated as handled only
		// then.
		if (!IsOpen)
		{
			return false;
		}
		Close();
		return true;
	}

	private void InitializeScrollbar()
	{
		// Runs once: it binds the scrollbar to the list if the list exists and otherwise destroys
		// it.
		if (_initializedScrollbar)
		{
			return;
		}
		_initializedScrollbar = true;
		if (_list == null)
		{
			UnityEngine.Object.Destroy(Scrollbar.gameObject);
			Scrollbar = null;
		}
		else
		{
			Scrollbar.TargetScrollable = _list;
			Scrollbar.InitScrollbar();
		}
	}

	public void OnTouch()
	{
		// Stores the starting pointer Y so that Update measures its first drag delta from the
		// touch point.
		_lastDragYPos = Input.mousePosition.y;
		_isDragging = true;
	}

	public void OnRelease()
	{
		_isDragging = false;
		_scrollVelocityOn = true;
	}

	public void OnInputFieldTextChanged(string text)
	{
		// The select-all and select-none buttons work only while the filter text is empty; typing
		// any character disables both.
		bool interactable = string.IsNullOrEmpty(text);
		_selectAllButton.interactable = interactable;
		_selectNoneButton.interactable = interactable;
	}

	/// <summary>
	/// Coroutine that returns early when the popup is already showing, when the player is not
	/// logged in (connect popup) or when friends permission is missing (permission popup). It needs
	/// the fields Init sets, and ends by fading in, with OnShowComplete finishing the open.
	/// </summary>
	public IEnumerator Show(AnalyticsManager.ExtraData buttonId, bool hideOtherMenus = true, PopupTrigger popupTrigger = PopupTrigger.None)
	{
		if (_isShowing)
		{
			yield break;
		}
		if (buttonId == AnalyticsManager.ExtraData.Error)
		{
			// Only logs; the popup still opens with the error id in use.
			UnityEngine.Debug.LogError("Invite button id not set");
		}
		_popupTrigger = popupTrigger;
		PirateKingsFacebook facebook = JellyServiceLocator.PirateKingsFacebook;
		if (!facebook.IsLoggedIn)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Invite, popupTrigger);
			yield break;
		}
		if (!facebook.IsFriendsPermissionGranted)
		{
			if (popupTrigger == PopupTrigger.OutOfSpins)
			{
				// An out-of-spins trigger is passed on as OOSInvite to the permission popup.
				popupTrigger = PopupTrigger.OOSInvite;
			}
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.ProvideFriendsPermissions, popupTrigger);
			yield break;
		}
		if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
		{
			// Slot machine HUD hidden here is shown again by OnCloseComplete when the state is
			// still SlotMachine.
			JellySingletonHolder<GUIManager, GUIManager>.Instance.HideBuyTokensButton();
			JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Hide();
			JellySingletonHolder<TreasureChest, TreasureChest>.Instance.StopShakingChest();
		}
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		_isShowing = true;
		if (hideOtherMenus && JellySingletonHolder<TopMenu, TopMenu>.Instance.IsOpen)
		{
			StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Close());
		}
		JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu();
		JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu();
		JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();
		_originalFriendAmount = facebook.InvitableFriendsAmount;
		_buttonUsedToOpenPopup = buttonId;
		_noFriendsText.gameObject.SetActive(false);
		// Input stays fully locked during the opening animation; OnShowComplete replaces this lock
		// with a GUI-only lock.
		_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, base.name, "Invite popup show"));
		if (facebook.InvitableFriendsAmount == 0)
		{
			// No invitable friends: only the close button and the no-friends text are shown.
			TopBar.SetActive(false);
			_selectedAmount.gameObject.SetActive(false);
			Present.SetActive(false);
			_inviteButton.gameObject.SetActive(false);
			_collectButton.gameObject.SetActive(true);
			_collectButtonText.text = PirateKingStrings.SimpleWords.CloseUpperCase;
			_inviteAllText.gameObject.SetActive(false);
			_receiveMoreText.gameObject.SetActive(true);
			_noFriendsText.gameObject.SetActive(true);
			_filterSectionContainer.SetActive(false);
			_bottomRewardText.gameObject.SetActive(false);
		}
		else if (DidInviteAll)
		{
			// Already done: setting invited to the original amount fills the bar, e.g. 12 of 12
			// gives the full filler scale.
			_bottomRewardText.gameObject.SetActive(false);
			_filterSectionContainer.SetActive(false);
			_inviteButton.gameObject.SetActive(false);
			_collectButton.gameObject.SetActive(true);
			ShowAlreadyGotGiftText();
			_invitedFriends = _originalFriendAmount;
			UpdateFriendDisplay();
			ShowGift();
			_collectButtonText.text = PirateKingStrings.SimpleWords.OkUpperCase;
		}
		else
		{
			// Selection layout: list, filter, invite button and reward text.
			_inviteButton.gameObject.SetActive(true);
			_collectButton.gameObject.SetActive(false);
			_inviteAllText.gameObject.SetActive(true);
			_receiveMoreText.gameObject.SetActive(false);
			_bottomRewardText.gameObject.SetActive(true);
			_filterSectionContainer.SetActive(true);
			if (!_isPopulated)
			{
				// The list and filter components are added only once; later rebuilds reuse them
				// through Init and Initialize.
				if (_list == null)
				{
					_list = _content.gameObject.AddComponent<ListItemContainer2>();
					_listFilter = _list.gameObject.AddComponent<ItemListFilter>();
					_listFilter.OnListPopulate += OnFilterListPopulate;
				}
				// The list's visible height comes from the content sprite's bounds.
				_list.Init(70f, ContentSprite.GetBounds().size.y);
				_filteredNonPlayingFriends.Sort(CompareFriends);
				_listFilter.Initialize(_list, InviteItemPrefab, _filteredNonPlayingFriends.ToArray(), _listFilterTextInput, null, null, _visibleInputText);
				UpdateFriendDisplay();
				_isPopulated = true;
			}
			// A dynamic parameter of "1" marks friends automatically up to the cap; a missing
			// parameter reads as "0".
			if (LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.MARK_ALL_FRIENDS_ON_POPUP_OPEN, "0") == "1")
			{
				MarkMaxFriends();
			}
			UpdateSelectedFriendCount();
		}
		if (_listFilter != null)
		{
			// The filter is cleared on every open so that an earlier search does not hide rows.
			_listFilter.ClearFilter();
		}
		_guiFader.RefreshChildren();
		// Starts at half scale and grows to full size while fading in.
		base.transform.localScale = 0.5f * Vector3.one;
		_scaleTween.Play(Vector3.one, 0.75f);
		MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<PirateKings.GUI.Darkbackground.UguiDarkBackgrounds, PirateKings.GUI.Darkbackground.UguiDarkBackgrounds>.Instance.SetBackground(PirateKings.GUI.Darkbackground.UguiDarkBackgrounds.BackgroundType.PopupBackground));
		_bottomRewardText.text = string.Format(PirateKingStrings.Formats.SpinsWhenFriendJoinsFormat, JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted);
		StartCoroutine(_guiFader.FadeIn(OnShowComplete));
	}

	public void ClearFriendsListItems()
	{
		// Only clears the flag; the list data is rebuilt on the next Show that reaches the
		// selection layout.
		_isPopulated = false;
	}

	private void AttemptGetGift()
	{
		// Server request for the invite-all bonus; OnReceiveFullInviteBonus handles the reply.
		CkmClient.ReceiveFullInviteBonus(OnReceiveFullInviteBonus);
	}

	public void ShowGift(bool playPresentFx = false, bool playPresentSFX = false)
	{
		// Switches to the gift layout and hides the list. Present is hidden before
		// UpdateFriendDisplay, so the filler uses MaxFillerScaleWithoutPresent.
		JellyServiceLocator.GameplayEventBus.ReportFacebookInviteFullPopupShown();
		_inviteAllText.gameObject.SetActive(false);
		_receiveMoreText.gameObject.SetActive(true);
		_content.gameObject.SetActive(false);
		_selectedAmount.gameObject.SetActive(false);
		_filterSectionContainer.gameObject.SetActive(false);
		_collectButton.gameObject.SetActive(true);
		_collectButtonText.text = PirateKingStrings.SimpleWords.ReCollectUpperCase;
		_inviteButton.gameObject.SetActive(false);
		Gift.SetActive(true);
		Present.SetActive(false);
		if (playPresentFx)
		{
			StartCoroutine(OpenPresent());
		}
		else
		{
			PresentFx.gameObject.SetActive(false);
		}
		UpdateFriendDisplay();
		if (playPresentSFX)
		{
			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);
		}
	}

	private IEnumerator OpenPresent()
	{
		// The shake coroutine was started by name, so it has to be stopped by name; then the
		// particles play for one second.
		StopCoroutine("RepeatShakePresent");
		PresentFx.gameObject.SetActive(true);
		PresentFx.Play(true);
		yield return new WaitForSeconds(1f);
		PresentFx.gameObject.SetActive(false);
	}

	private void OnReceiveFullInviteBonus(BaseServerResponse baseServerResponse)
	{
		// A connection failure leaves the popup as it is. An invalid response still shows the
		// gift, but with the already-sent text, and a valid one refreshes the spin bar from the
		// latest player image.
		if (baseServerResponse.IsConnectionFailure)
		{
			return;
		}
		if (!baseServerResponse.IsValid)
		{
			UnityEngine.Debug.LogError("Invalid server response. Error code: " + baseServerResponse.ErrorCode);
			ShowAlreadyGotGiftText();
		}
		else
		{
			JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
		}
		ShowGift(true, true);
	}

	private bool AreAllVisibileFriendsMarkedAsSelected()
	{
		// Returns false at the first friend that passes the filter and is not marked. The loop
		// also stops once the marked count reaches the cap, so at the cap this reports true. Empty
		// filter results also give true.
		for (int i = 0; i < _filteredNonPlayingFriends.Count && TotalMarkedFriendCount < MAX_SELECTED_FRIENDS; i++)
		{
			InviteDataObject inviteDataObject = _filteredNonPlayingFriends[i];
			if (_listFilter.CurrentFilterResults.Contains(inviteDataObject) && !inviteDataObject.isMarked)
			{
				return false;
			}
		}
		return true;
	}

	private void SelectButtonShowAsSelectAll()
	{
		_selectAllButton.gameObject.SetActive(true);
		_selectNoneButton.gameObject.SetActive(false);
	}

	private void SelectButtonShowAsSelectNone()
	{
		_selectAllButton.gameObject.SetActive(false);
		_selectNoneButton.gameObject.SetActive(true);
	}

	private void ManageSelectButtonDisplay()
	{
		// Shows "select none" when every visible friend is already marked, and "select all"
		// otherwise.
		if (AreAllVisibileFriendsMarkedAsSelected())
		{
			SelectButtonShowAsSelectNone();
		}
		else
		{
			SelectButtonShowAsSelectAll();
		}
	}

	private void OnFilterListPopulate()
	{
		ManageSelectButtonDisplay();
	}

	private void MarkAllFilteredFriendsAsSelected()
	{
		// Marks each friend that passes the filter and is not marked yet, counting each one, then
		// refreshes the visible rows and the count label.
		for (int i = 0; i < _filteredNonPlayingFriends.Count; i++)
		{
			InviteDataObject inviteDataObject = _filteredNonPlayingFriends[i];
			if (_listFilter.CurrentFilterResults.Contains(inviteDataObject) && !inviteDataObject.isMarked)
			{
				inviteDataObject.isMarked = true;
				TotalMarkedFriendCount++;
			}
		}
		_list.UpdateVisibileList();
		UpdateSelectedFriendCount();
	}

	private void UnmarkAllFilteredFriendsAsSelected()
	{
		// Unmarks friends that pass the filter and are marked, reducing the count by one for each.
		for (int i = 0; i < _filteredNonPlayingFriends.Count && TotalMarkedFriendCount < MAX_SELECTED_FRIENDS; i++)
		{
			InviteDataObject inviteDataObject = _filteredNonPlayingFriends[i];
			if (_listFilter.CurrentFilterResults.Contains(inviteDataObject) && inviteDataObject.isMarked)
			{
				inviteDataObject.isMarked = false;
				TotalMarkedFriendCount--;
			}
		}
		_list.UpdateVisibileList();
		UpdateSelectedFriendCount();
	}

	private void MarkMaxFriends()
	{
		// Marks friends in list order, which is by name after sorting, regardless of the filter,
		// until the cap is reached; e.g. 6000 unmarked friends with a count of 0 leaves the first
		// 5000 marked.
		for (int i = 0; i < _filteredNonPlayingFriends.Count && TotalMarkedFriendCount < MAX_SELECTED_FRIENDS; i++)
		{
			InviteDataObject inviteDataObject = _filteredNonPlayingFriends[i];
			if (!inviteDataObject.isMarked)
			{
				inviteDataObject.isMarked = true;
				TotalMarkedFriendCount++;
			}
		}
		_list.UpdateVisibileList();
		UpdateSelectedFriendCount();
	}

	private void ShowAlreadyGotGiftText()
	{
		GiftText.SetActive(false);
		AlreadySentText.SetActive(true);
		ComeBackText.SetActive(true);
	}

	private void OnShowComplete()
	{
		// Swaps to a GUI-only lock so that only the popup's GUI gets input, starts shaking the
		// present after one second if it is visible, and sets IsOpen last so the back event is
		// ignored while fading in.
		JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GuiOnly, base.name, "Show complete", false));
		SetBubbleFxActivity(true);
		if (Present.activeSelf)
		{
			StartCoroutine("RepeatShakePresent", 1);
		}
		IsOpen = true;
	}

	public void Close()
	{
		IsOpen = false;
		StopCoroutine("RepeatShakePresent");
		SetBubbleFxActivity(false);
		// This analytics flag comes from the counters, not from DidInviteAll.
		bool didInviteAll = _originalFriendAmount == _invitedFriends;
		AnalyticsManager.LogInvitePopupClosed(didInviteAll, _buttonUsedToOpenPopup, _popupTrigger);
		JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		// Input is fully locked during the fade-out; OnCloseComplete releases this lock.
		_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, base.name, "Show complete", false));
		_guiFader.FadeOut(OnCloseComplete, true);
		_scaleTween.Play(Vector3.one * 0.75f, TweenTime, Easing.EaseType.EaseOutQuart);
	}

	private void SetBubbleFxActivity(bool isEnabled)
	{
		LargeBubbleFx.gameObject.SetActive(isEnabled);
		SmallBubbleFx.gameObject.SetActive(isEnabled);
	}

	private void OnCloseComplete()
	{
		// Restores the background and the slot HUD, shows the side and top menus only when neither
		// the top menu nor the wood bar is open, then shows queued popups and clears _isShowing so
		// Show can run again.
		MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<PirateKings.GUI.Darkbackground.UguiDarkBackgrounds, PirateKings.GUI.Darkbackground.UguiDarkBackgrounds>.Instance.SetBackground(PirateKings.GUI.Darkbackground.UguiDarkBackgrounds.BackgroundType.None));
		if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
			MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Show());
		}
		JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		base.gameObject.SetActive(false);
		PirateKings.Assets.Scripts.GUI.TopWoodBar.ITopWoodBar topWoodBar = JellyServiceLocator.GameplayContext.GetInstance<PirateKings.Assets.Scripts.GUI.TopWoodBar.ITopWoodBar>();
		if (!JellySingletonHolder<TopMenu, TopMenu>.Instance.IsOpen && !topWoodBar.IsOpen)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();
		}
		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
		_isShowing = false;
		JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
	}

	protected void Update()
	{
		if (!_isDragging || _list == null)
		{
			return;
		}
		// On mouse-up the drag ends and the list handles the release; otherwise the list scrolls
		// by the Y change since the last frame, e.g. 300 to 320 scrolls by +20.
		if (Input.GetMouseButtonUp(0))
		{
			_isDragging = false;
			_list.ScrollRelease();
		}
		else
		{
			float deltaY = Input.mousePosition.y - _lastDragYPos;
			_lastDragYPos = Input.mousePosition.y;
			_list.UpdateScroll(deltaY, true);
		}
	}

	public void AfterFriendMarkingChanged(bool AddFriend)
	{
		// Unmarking always leaves a friend to select, so "select all" is shown without checking;
		// marking needs the full check.
		if (!AddFriend)
		{
			SelectButtonShowAsSelectAll();
		}
		else
		{
			ManageSelectButtonDisplay();
		}
	}

	/// <summary>
	/// Called before a row changes its mark: returns false to refuse a new mark at the cap,
	/// otherwise adjusts the count first. E.g. at 5000 an add is refused, and a removal gives 4999.
	/// </summary>
	public bool BeforeFriendMarkingChanged(bool AddFriend)
	{
		if (AddFriend && TotalMarkedFriendCount >= MAX_SELECTED_FRIENDS)
		{
			return false;
		}
		TotalMarkedFriendCount += ((!AddFriend) ? (-1) : 1);
		UpdateSelectedFriendCount();
		return true;
	}

	private void UpdateSelectedFriendCount()
	{
		_selectedAmount.text = string.Format(PirateKingStrings.Formats.SelectedFormat, TotalMarkedFriendCount);
	}

	private void UpdateFriendDisplay()
	{
		// Filler scale is the invited share times the max scale, at least 1 when anyone is
		// invited; e.g. 3 of 20 with the present gives 3/20*18.85 = 2.83, 1 of 100 gives 0.19
		// which becomes 1, and none gives 0.
		_selectedFriendsText.text = string.Format(PirateKingStrings.Formats.InvitedFriendsFormat, _invitedFriends, _originalFriendAmount);
		float maxFillerScale = (!Present.activeSelf) ? MaxFillerScaleWithoutPresent : MaxFillerScaleWithPresent;
		float fillerScale = 0f;
		if (_invitedFriends > 0)
		{
			fillerScale = (float)_invitedFriends / (float)_originalFriendAmount * maxFillerScale;
			fillerScale = Mathf.Max(fillerScale, 1f);
		}
		ProgressFiller.scale = new Vector3(fillerScale, 1f, 1f);
	}

	public void SendClicked()
	{
		// The invite button stays disabled until InviteCallback; with no marked friends it is
		// enabled again and nothing is sent.
		_inviteButton.enabled = false;
		_usersToInvite = new List<InviteDataObject>();
		for (int i = 0; i < _filteredNonPlayingFriends.Count; i++)
		{
			InviteDataObject inviteDataObject = _filteredNonPlayingFriends[i];
			if (!inviteDataObject.isMarked)
			{
				continue;
			}
			_usersToInvite.Add(inviteDataObject);
		}
		if (_usersToInvite.Count == 0)
		{
			_inviteButton.enabled = true;
			return;
		}
		string[] scopedIds = new string[_usersToInvite.Count];
		for (int j = 0; j < _usersToInvite.Count; j++)
		{
			scopedIds[j] = _usersToInvite[j].facebookUser.ScopedId;
		}
		JellyServiceLocator.PirateKingsFacebook.SendInviteToFriends(scopedIds, InviteCallback);
		AnalyticsManager.LogInviteFbAction(AnalyticsManager.ComplexEventType.Invite_Show_FB_Popup, _usersToInvite.Count, _buttonUsedToOpenPopup);
	}

	/// <summary>
	/// On failure, if every id was rejected, it logs a cancel and returns with the list unchanged;
	/// otherwise it drops the rejected friends and treats the rest as sent. A failure with null
	/// rejectedIds treats all of them as sent.
	/// </summary>
	private void InviteCallback(bool didSucceed, string requestId, string[] rejectedIds, string reason)
	{
		JellyLog.Log("Got invite callback with success {0}", LogLevelType.Log, didSucceed);
		_inviteButton.enabled = true;
		if (!didSucceed)
		{
			if (rejectedIds != null && rejectedIds.Length == _usersToInvite.Count)
			{
				AnalyticsManager.LogInviteFbAction(AnalyticsManager.ComplexEventType.Invite_FB_Invites_Canceled, _usersToInvite.Count, _buttonUsedToOpenPopup);
				return;
			}
			List<InviteDataObject> rejectedUsers = new List<InviteDataObject>();
			if (rejectedIds != null)
			{
				foreach (InviteDataObject _user in _usersToInvite)
				{
					for (int i = 0; i < rejectedIds.Length; i++)
					{
						if (_user.facebookUser.ScopedId == rejectedIds[i])
						{
							rejectedUsers.Add(_user);
						}
					}
				}
			}
			foreach (InviteDataObject rejectedUser in rejectedUsers)
			{
				_usersToInvite.Remove(rejectedUser);
			}
		}
		UserTrackingManager userTrackingManager = JellyServiceLocator.UserTrackingManager;
		userTrackingManager.ReportInviteSent(_usersToInvite.Count);
		// Saved names start from the stored names that are still invitable, plus each name sent
		// now.
		List<string> invitedFriendNames = new List<string>(InvitedFriends());
		if (_usersToInvite != null)
		{
			foreach (InviteDataObject _user2 in _usersToInvite)
			{
				invitedFriendNames.Add(_user2.facebookUser.Name);
				int index = 0;
				bool found = false;
				// Matches by name and removes only the first entry with that name.
				foreach (InviteDataObject nonPlayingFriend in _filteredNonPlayingFriends)
				{
					if (nonPlayingFriend.facebookUser.Name == _user2.facebookUser.Name)
					{
						found = true;
						break;
					}
					index++;
				}
				if (found)
				{
					_filteredNonPlayingFriends.RemoveAt(index);
				}
			}
		}
		_filteredNonPlayingFriends.Sort(CompareFriends);
		_listFilter.Initialize(_list, InviteItemPrefab, _filteredNonPlayingFriends.ToArray(), _listFilterTextInput, null, null, _visibleInputText);
		SaveManager.InvitedFriends = invitedFriendNames.ToArray();
		// The sent friends were marked and have left the list, so their marks no longer count.
		TotalMarkedFriendCount -= _usersToInvite.Count;
		_invitedFriends += _usersToInvite.Count;
		AnalyticsManager.LogInviteFbAction(AnalyticsManager.ComplexEventType.Invite_FB_Invites_Sent, _usersToInvite.Count, _buttonUsedToOpenPopup);
		_maxSelectedFriends = Mathf.Min(50, _filteredNonPlayingFriends.Count);
		// When nobody is left, the bonus is requested; otherwise friends may be marked again if
		// the dynamic parameter allows it.
		if (DidInviteAll)
		{
			AttemptGetGift();
		}
		else if (LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.MARK_ALL_FRIENDS_AFTER_INVITE, "0") == "1")
		{
			MarkMaxFriends();
		}
		UpdateFriendDisplay();
		UpdateSelectedFriendCount();
	}

	private int CompareFriends(InviteDataObject friend1, InviteDataObject friend2)
	{
		// Culture-aware name order, used both at Show and after each invite.
		return string.Compare(friend1.facebookUser.Name, friend2.facebookUser.Name);
	}

	public void ClickSelectAllNone()
	{
		// Toggles on the same check ManageSelectButtonDisplay uses, then updates the button to the
		// new state.
		if (AreAllVisibileFriendsMarkedAsSelected())
		{
			UnmarkAllFilteredFriendsAsSelected();
		}
		else
		{
			MarkAllFilteredFriendsAsSelected();
		}
		ManageSelectButtonDisplay();
	}

	private IEnumerator RepeatShakePresent(float delay)
	{
		// Runs until StopCoroutine by name; the int overload of Random.Range excludes its max, so
		// the pause is 2, 3 or 4 seconds.
		yield return new WaitForSeconds(delay);
		while (true)
		{
			ShakePresent();
			yield return new WaitForSeconds(UnityEngine.Random.Range(2, 5));
		}
	}

	private void ShakePresent()
	{
		_shakingPresent.Shake();
	}

	private void InitContentPivot()
	{
		// Holder for the list rows, placed 4 units along negative z from the pivot.
		_content = new GameObject("Content Holder").transform;
		_content.parent = _contentPivot.transform;
		_content.localPosition = Vector3.zero + Vector3.back * 4f;
	}

	public override void Init()
	{
		// Destroys the popup when there is no Facebook service, and skips all setup when the
		// player is not logged in.
		if (JellyServiceLocator.PirateKingsFacebook == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
		{
			return;
		}
		_guiFader = GetComponent<GUIFader>();
		_scaleTween = base.gameObject.AddComponent<ScaleTween>();
		_shakingPresent = Present.GetComponent<ShakingObject>();
		InitContentPivot();
		ProgressFiller.scale = new Vector3(0f, 1f, 1f);
		base.transform.localPosition = new Vector3(base.transform.localPosition.x, 0f, base.transform.localPosition.z);
		// The N0 format groups digits and shows no decimals, e.g. 1500 as "1,500" in cultures that
		// use a comma.
		GiftSpinAmount.text = LoginResponseContainer.LoginResponse.Variables.invite_all_spins_amount_bonus.ToString("N0");
		GiftSpinAmount.Commit();
		_spinAmount.text = JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted;
		_filteredNonPlayingFriends = new List<InviteDataObject>();
		string[] invitedFriends = SaveManager.InvitedFriends;
		System.Collections.ObjectModel.ReadOnlyCollection<FacebookFriend> invitableFriends = JellyServiceLocator.PirateKingsFacebook.InvitableFriends;
		if (invitableFriends != null)
		{
			// Keeps each invitable friend whose name is not saved as invited; e.g. invitable A, B,
			// C with saved [B] gives A and C, and _invitedFriends becomes 1.
			foreach (FacebookFriend item in invitableFriends)
			{
				bool alreadyInvited = false;
				foreach (string invitedFriend in invitedFriends)
				{
					if (invitedFriend.Equals(item.Name))
					{
						alreadyInvited = true;
						break;
					}
				}
				if (!alreadyInvited)
				{
					_filteredNonPlayingFriends.Add(new InviteDataObject(item));
				}
			}
		}
		_invitedFriends = invitedFriends.Length;
		Gift.SetActive(false);
		_collectButton.gameObject.SetActive(false);
		// The popup starts inactive; Show activates it.
		base.gameObject.SetActive(false);
		Present.SetActive(true);
		_maxSelectedFriends = ((_filteredNonPlayingFriends.Count <= MAX_SELECTED_FRIENDS) ? _filteredNonPlayingFriends.Count : MAX_SELECTED_FRIENDS);
	}

	private string[] InvitedFriends()
	{
		// Saved names, keeping only those still in the invitable list; e.g. saved [A, X] with
		// invitable [A, B] gives [A]. A null invitable list returns the saved names unchanged.
		List<string> invitedFriends = new List<string>(SaveManager.InvitedFriends);
		List<string> notInvitableFriends = new List<string>();
		System.Collections.ObjectModel.ReadOnlyCollection<FacebookFriend> invitableFriends = JellyServiceLocator.PirateKingsFacebook.InvitableFriends;
		if (invitableFriends != null)
		{
			foreach (string invitedFriend in invitedFriends)
			{
				bool isInvitable = false;
				foreach (FacebookFriend invitableFriend in invitableFriends)
				{
					if (invitedFriend.Equals(invitableFriend.Name))
					{
						isInvitable = true;
						break;
					}
				}
				if (!isInvitable)
				{
					notInvitableFriends.Add(invitedFriend);
				}
			}
			foreach (string notInvitableFriend in notInvitableFriends)
			{
				invitedFriends.Remove(notInvitableFriend);
			}
		}
		return invitedFriends.ToArray();
	}

	private CKMClient CkmClient => JellyServiceLocator.CkmClient;
}
