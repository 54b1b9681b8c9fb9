/*
 * Lets the player browse paged grids of avatars and flags, pick one of each as a pending choice,
 * preview it, then save it to the server or revert it. OnEnable copies the saved indices from
 * GUIManager into the pending (_temp) indices. ViewAvatars and ViewFlags build their pages on
 * first use, show page 0, then place the selected marker on the pending item and the saved marker
 * on the saved item. SelectItem changes a pending index and pushes a preview through
 * GUIManager.UpdateProfile with false. SaveSelections sends the pending pair to the server and
 * commits it on a valid reply, while ResetProfileAvatar puts the preview back to the saved pair.
 */
using UnityEngine;
using System;
using MideRel;
using MideRel.Textures.Composites;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class AvatarFlagSelector : JellySingleton<AvatarFlagSelector, AvatarFlagSelector>
{
	private const string AVATAR_BUTTON_SPRITE = "profile_id_edit_select_pirate_BTN";
	private const string AVATAR_BUTTON_SPRITE_PRESSED = "profile_id_edit_select_pirate_press_BTN";
	private const string FLAG_BUTTON_SPRITE = "profile_id_edit_select_flag_BTN";
	private const string FLAG_BUTTON_SPRITE_PRESSED = "profile_id_edit_select_flag_pressedBTN";

	public enum ItemType {
		Avatar,
		Flag
	}

	/// <summary>
	/// Added to the saved item's world position to place SavedItemMarker.
	/// </summary>
	public Vector3 SavedMarkerOffset = new Vector3(27, -35 , -4);
	public Vector3 SelectedAvatarMarkerOffset = new Vector3(0, 0, -1);
	public Vector3 SelectedFlagMarkerOffset = new Vector3(1.8828f, -1.9175f, -3);
	public float AvatarHorizontalSpacing = 110;
	public float FlagHorizontalSpacing = 90;
	public int AvatarColumns = 4;
	public int AvatarRows = 3;
	public int FlagColumns = 5;
	public int FlagRows = 1;
	public GameObject AvatarPrefab;
	public GameObject FlagPrefab;

	public Transform AvatarContainer;
	public Transform FlagContainer;
	public Transform SavedItemMarker;
	public Transform SelectedAvatarMarker;
	public Transform SelectedFlagMarker;
	public Transform RightArrow;
	public Transform LeftArrow;
	public PirateKings.UGUi.ToggleOnOff AvatarButton;
	public PirateKings.UGUi.ToggleOnOff FlagButton;

	/// <summary>
	/// Keyed by item Index and filled only by InitiateItemPages. When Facebook is not logged in,
	/// generation starts at 1, so key 0 is absent.
	/// </summary>
	public readonly Dictionary<byte, SelectableAvatar> Avatars = new Dictionary<byte, SelectableAvatar>();
	public readonly Dictionary<byte, SelectableFlag> Flags = new Dictionary<byte, SelectableFlag>();

	public byte SelectedAvatarIndex;
	public byte SelectedFlagIndex;
	public Vector3 FirstItemPosition;
	public float ItemVerticalSpacing;
	public Texture2D ItemPlaceholder;

	private readonly List<GameObject> _avatarPages = new List<GameObject>();
	private readonly List<GameObject> _flagPages = new List<GameObject>();

	private ItemType _visibleItemType;
	private bool _generatedAvatars;
	private bool _generatedFlags;

	/// <summary>
	/// Pending choices; they differ from GUIManager's saved indices until a save succeeds.
	/// </summary>
	private byte _tempAvatarIndex;
	private byte _tempFlagIndex;

	/// <summary>
	/// Zero-based index into _avatarPages or _flagPages, reset to 0 each time a tab is shown.
	/// </summary>
	private int _visibleAvatarPage;
	private int _visibleFlagPage;

	public override void Init()
	{
	}

	protected void OnEnable()
	{
		// Before GameManager is initialised the pending indices keep whatever values they held
		// before.
		if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
		{
			return;
		}

		_tempAvatarIndex = JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex;
		_tempFlagIndex = JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedFlagIndex;

		AvatarButton.SetToggleState(true);
		FlagButton.SetToggleState(false);
	}

	public void ViewAvatars()
	{
		_visibleItemType = ItemType.Avatar;
		// Showing the tab always goes back to the first page, even if another page was open last
		// time.
		_visibleAvatarPage = 0;

		AvatarButton.SetInteractable(false);
		FlagButton.SetInteractable(true);

		AvatarContainer.gameObject.SetActive(true);
		FlagContainer.gameObject.SetActive(false);

		// Pages are built only once; building again would add duplicate page objects and overwrite
		// dictionary entries.
		if(!_generatedAvatars)
		{
			InitiateItemPages(ItemType.Avatar);
		}

		ViewPage(_visibleAvatarPage, _avatarPages);
		// Passing false highlights the pending avatar without pushing a preview. The pending index
		// must already be a generated key, or the dictionary lookup throws.
		SelectItem(Avatars[_tempAvatarIndex], false);
		PlaceSavedMarker(JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex);
	}

	public void ViewFlags()
	{
		_visibleItemType = ItemType.Flag;
		_visibleFlagPage = 0;

		AvatarButton.SetInteractable(true);
		FlagButton.SetInteractable(false);

		AvatarContainer.gameObject.SetActive(false);
		FlagContainer.gameObject.SetActive(true);

		if(!_generatedFlags)
		{
			InitiateItemPages(ItemType.Flag);
		}

		ViewPage(_visibleFlagPage, _flagPages);
		SelectItem(Flags[_tempFlagIndex], false);
		PlaceSavedMarker(JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedFlagIndex);
	}

	private void ViewPage(int page, List<GameObject> pageList)
	{
		// Only the page whose index equals page stays active. An index outside the list leaves
		// every page inactive.
		for(var i = 0; i < pageList.Count; i++)
		{
			pageList[i].SetActive(page == i);
		}

		SetArrowAvailability();
	}

	/// <summary>
	/// Falls back to item 0 and logs an error when the index has no generated item.
	/// </summary>
	private void PlaceSavedMarker(byte itemIndex)
	{
		GameObject saved;
		switch (_visibleItemType)
		{
			case ItemType.Avatar:
				if (Avatars.ContainsKey(itemIndex))
				{
					saved = Avatars[itemIndex].gameObject;
				}
				else
				{
					saved = Avatars[0].gameObject;
					Debugger.Log(string.Format("Non existant Avatar ID sent{0}", string.Format("Avatar id: {0}", itemIndex)), Debugger.LogLevelType.Error, null);
				}
				break;
			case ItemType.Flag:
				if (Flags.ContainsKey(itemIndex))
				{
					saved = Flags[itemIndex].gameObject;
				}
				else
				{
					saved = Flags[0].gameObject;
					Debugger.Log(string.Format("Non existant Flag ID sent{0}", string.Format("Flag id: {0}", itemIndex)), Debugger.LogLevelType.Error, null);
				}
				break;
			default:
				Debug.LogError("Unhandled profile item.");
				return;
		}

		var position = saved.transform.position;
		position += SavedMarkerOffset;
		SavedItemMarker.position = position;
		// Assigning parent keeps the world position just set. Parenting to the item's line makes
		// the marker hide and show along with that item's page.
		SavedItemMarker.parent = saved.transform.parent;
	}

	private void PlaceSelectedAvatarMarker(Transform selectedAvatar)
	{
		// Only one selected marker is visible at a time; showing the avatar marker hides the flag
		// marker.
		SelectedAvatarMarker.gameObject.SetActive(true);
		SelectedFlagMarker.gameObject.SetActive(false);
		var position = selectedAvatar.transform.position;
		position += SelectedAvatarMarkerOffset;
		SelectedAvatarMarker.position = position;
		SelectedAvatarMarker.parent = selectedAvatar.parent;
	}

	private void PlaceSelectedFlagMarker(Transform selectedFlag)
	{
		SelectedFlagMarker.gameObject.SetActive(true);
		SelectedAvatarMarker.gameObject.SetActive(false);
		var position = selectedFlag.transform.position;
		position += SelectedFlagMarkerOffset;
		SelectedFlagMarker.position = position;
		SelectedFlagMarker.parent = selectedFlag.parent;
	}

	public void SaveSelections()
	{
		// Sends the pending pair, not the saved one; the reply is handled in
		// OnSavedProfileSettings.
		CkmClient.ChangePlayerSettings(Convert.ToByte(_tempFlagIndex), Convert.ToByte(_tempAvatarIndex),OnSavedProfileSettings);
	}

	private void OnSavedProfileSettings(BaseServerResponse baseServerResponse)
	{
		// On a connection failure it returns without logging, and the editor stays open with the
		// pending choices intact.
		if (baseServerResponse.IsConnectionFailure)
		{
			return;
		}
		if (!baseServerResponse.IsValid)
		{
			Debug.LogError("Failed to save profile settings; invalid response.");
			return;
		}
		
		// Commits only when the pending pair differs from the saved one, passing true where the
		// preview calls pass false. The editor closes on every valid reply.
		if (JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex != _tempAvatarIndex || JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedFlagIndex != _tempFlagIndex)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateProfile(_tempAvatarIndex, _tempFlagIndex, true);	
		}
		JellySingletonHolder<Profile, Profile>.Instance.CloseEditor();
	}

	public void SelectItem(SelectableProfileItem item, bool updateProfile = true)
	{
		// The item's type decides which pending index changes. The marker is placed on the
		// dictionary entry for that index, so the item must be a generated one.
		if(item is SelectableAvatar)
		{
			_tempAvatarIndex = item.Index;
			PlaceSelectedAvatarMarker(Avatars[_tempAvatarIndex].transform);
		}
		else if(item is SelectableFlag)
		{
			_tempFlagIndex = item.Index;
			PlaceSelectedFlagMarker(Flags[_tempFlagIndex].transform);
		}
		// The preview is pushed with both pending indices, including the one that did not change.
		if(updateProfile)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateProfile(_tempAvatarIndex, _tempFlagIndex, false);
		}
	}

	private void InitiateItemPages(ItemType itemType)
	{
		byte startIndex = 0;
		Vector3 itemScale = Vector3.one;
		// Each page holds rowsPerPage lines of itemsPerRow items. Avatars have 4x3 = 12 per page
		// and flags have 5x1 = 5 per page.
		int numItems, rowsPerPage, itemsPerRow;
		float hSpacing;

		switch(itemType)
		{
			case ItemType.Avatar:
				numItems = 19;
				if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
				{
					// Without Facebook login, avatar index 0 is skipped, which leaves 18 avatars
					// (1..18).
					startIndex = 1;
				}
				rowsPerPage = AvatarRows;
				itemsPerRow = AvatarColumns;
				hSpacing = AvatarHorizontalSpacing;
				break;
			case ItemType.Flag:
				numItems = 20;
				rowsPerPage = FlagRows;
				itemsPerRow = FlagColumns;
				hSpacing = FlagHorizontalSpacing;
				break;
			default:
				Debug.LogError("Unhandled item type", gameObject);
				return;
		}

		var pageCounter = 0;
		while(startIndex < numItems)
		{
			pageCounter++;
			var page
				= new GameObject(string.Format("Page {0}", pageCounter));
			switch (itemType)
			{
				case ItemType.Avatar:
					page.transform.parent = AvatarContainer;
					_avatarPages.Add(page);
					break;
				case ItemType.Flag:
					page.transform.parent = FlagContainer;
					_flagPages.Add(page);
					break;
			}

			page.transform.localPosition = Vector3.zero;
			for (var lineCounter = 0; lineCounter < rowsPerPage; lineCounter++)
			{
				var line = new GameObject(string.Format("Line {0}", lineCounter + 1));
				line.transform.parent = page.transform;
				line.transform.localPosition = FirstItemPosition + ItemVerticalSpacing * Vector3.down * lineCounter;
				for (var itemCounter = 0; itemCounter < itemsPerRow; itemCounter++)
				{
					GameObject newItem;
					switch(itemType)
					{
						case ItemType.Avatar:
							// When items run out in the middle of a page, the method returns from
							// here and marks generation done, skipping the final switch.
							if(startIndex >= numItems)
							{
								_generatedAvatars = true;
								return;
							}
							newItem = Instantiate(AvatarPrefab);
							break;
						case ItemType.Flag:
							if (startIndex >= numItems)
							{
								_generatedFlags = true;
								return;
							}
							newItem = Instantiate(FlagPrefab);
							break;
						default:
							Debug.LogError("Unhandled item type.");
							return;
					}

					newItem.transform.parent = line.transform;

					// For example, avatar column 2 gives x = 110*2 + 40 = 260 with z = -1, which
					// puts items in front of their line.
					newItem.transform.localPosition = hSpacing * Vector3.right * itemCounter + Vector3.back + Vector3.right * 40;
					newItem.transform.localScale = itemScale;

					var newItemScript = newItem.GetComponent<SelectableProfileItem>();
					newItemScript.Index = startIndex;

					switch (itemType)
					{
						case ItemType.Avatar:
							var newAvatar = (SelectableAvatar)newItemScript;
							// With Facebook login, slot 0 shows the Facebook icon instead of a
							// pirate icon.
							if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn && newItemScript.Index == 0)
							{
								newAvatar.SetFacebookIcon();
							}
							else
							{
								newAvatar.SetIcon();
							}
							Avatars[startIndex] = newAvatar;
							break;
						case ItemType.Flag:
							var newFlag = (SelectableFlag)newItemScript;
							newFlag.SetIcon();
							Flags[startIndex] = newFlag;
							break;
					}

					startIndex++;
				}
			}
		}
		// Reached only when the items fill the last page exactly, as the 20 flags do on 4 pages.
		switch (itemType)
		{
			case ItemType.Avatar:
				_generatedAvatars = true;
				break;
			case ItemType.Flag:
				_generatedFlags = true;
				break;
		}
	}

	/// <summary>
	/// Does not clamp the page index; it relies on SetArrowAvailability hiding the left arrow on
	/// the first page.
	/// </summary>
	private void FlipPageLeft()
	{
		switch (_visibleItemType)
		{
			case ItemType.Avatar:
				_visibleAvatarPage--;
				ViewPage(_visibleAvatarPage, _avatarPages);
				break;
			case ItemType.Flag:
				_visibleFlagPage--;
				ViewPage(_visibleFlagPage, _flagPages);
				break;
			default:
				Debug.LogError("Unhandled item type.");
				return;
		}
	}

	/// <summary>
	/// Does not clamp either; the right arrow is hidden on the last page.
	/// </summary>
	private void FlipPageRight()
	{
		switch (_visibleItemType)
		{
			case ItemType.Avatar:
				_visibleAvatarPage++;
				ViewPage(_visibleAvatarPage, _avatarPages);
				break;
			case ItemType.Flag:
				_visibleFlagPage++;
				ViewPage(_visibleFlagPage, _flagPages);
				break;
			default:
				Debug.LogError("Unhandled item type.");
				return;
		}
	}

	private void SetArrowAvailability()
	{
		switch (_visibleItemType)
		{
			case ItemType.Avatar:
				LeftArrow.gameObject.SetActive(_visibleAvatarPage != 0);
				// The right arrow shows only when pages exist and the current page is not the
				// last. With 2 avatar pages, page 0 shows it and page 1 hides it.
				RightArrow.gameObject.SetActive(_avatarPages.Count > 0 && _visibleAvatarPage != _avatarPages.Count - 1);
				break;
			case ItemType.Flag:
				LeftArrow.gameObject.SetActive(_visibleFlagPage != 0);
				RightArrow.gameObject.SetActive(_flagPages.Count > 0 && _visibleFlagPage != _flagPages.Count - 1);
				break;
			default:
				Debug.LogError("Unhandled item type.");
				return;
		}
	}

	/// <summary>
	/// Restores the preview to the saved pair without changing the pending indices, so they keep
	/// the discarded choices until OnEnable reloads them.
	/// </summary>
	public void ResetProfileAvatar()
	{
		if (JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex != _tempAvatarIndex || JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedFlagIndex != _tempFlagIndex)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateProfile(JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedAvatarIndex,
			                                                                    JellySingletonHolder<GUIManager, GUIManager>.Instance.SavedFlagIndex,
			                                                                    false);
		}
	}

    /// <summary>
    /// Server client taken from the service locator on each access.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return MideRel.JellyServiceLocator.CkmClient; }
    }
}
