/*
 * Keeps a flag image and a profile image in step with the player's current pirate avatar. Start
 * subscribes to two event-bus events and shows the current avatar, and OnDestroy unsubscribes
 * both. A changed avatar starts an async request for icon data. The callback sets the flag sprite
 * from the flag texture, and it sets the profile sprite from the Facebook picture when logged in,
 * or otherwise from the avatar's face sprite.
 */
using System;
using PirateKings.Game;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAvatarNew : MonoBehaviour
{
	[SerializeField] private Image _flagImg;
	[SerializeField] private Image _profileImg;
	/// <summary>
	/// Id of the last avatar whose icons were requested. It is set before the async call, so repeat
	/// events for the same avatar are ignored even while a request is pending.
	/// </summary>
	private string _currentlyDisplayedAvatarId = null;

	// Use this for initialization
	void Start()
	{
		MideRel.JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarChanged += SetAvatarImages;
		MideRel.JellyServiceLocator.GameplayEventBus.SelectedPirateAvatarIconChanged += OnSelectedPirateAvatarIconChanged;
		SetAvatarImages(MideRel.JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar);
	}

    private void OnDestroy()
    {
        MideRel.JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarChanged -= SetAvatarImages;
        MideRel.JellyServiceLocator.GameplayEventBus.SelectedPirateAvatarIconChanged -= OnSelectedPirateAvatarIconChanged;
    }

	private void OnSelectedPirateAvatarIconChanged(string avatarId)
	{
		// Looks up the avatar by id in the inventory; a null result is ignored by SetAvatarImages.
		var avatar = MideRel.JellyServiceLocator.PirateAvatarsInventory[avatarId];
		SetAvatarImages(avatar);
	}

    private void SetAvatarImages(PirateAvatar avatar)
	{
		if (avatar == null)
		{
			return;
		}

		if (!String.IsNullOrEmpty(_currentlyDisplayedAvatarId) && _currentlyDisplayedAvatarId.Equals(avatar.Id))
		{
			return;
		}

		_currentlyDisplayedAvatarId = avatar.Id;

		avatar.GetIconsVisualDataAsync(
			(resultType, visualData) => { SetAvatarImages(resultType, visualData); }, null);
	}

	private void SetAvatarImages(PirateAvatarsInventoryCallResultType callResult, PirateAvatarIconsVisualData visualData)
	{
		bool connectedToFb = MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn;
		// When logged in to Facebook, the profile picture is loaded whatever the icon request
		// returned.
		if (connectedToFb)
		{
			GetProfilePicFromFacebook();
		}
		else if (callResult == PirateAvatarsInventoryCallResultType.Ok)
		{
			_profileImg.sprite = visualData.PirateFaceSprite;
		}

		if (callResult == PirateAvatarsInventoryCallResultType.Ok)
		{
			// Builds a sprite from the whole flag texture with a centred pivot.
			_flagImg.sprite = Sprite.Create(visualData.PirateFlagTexture,
				new Rect(0, 0, visualData.PirateFlagTexture.width, visualData.PirateFlagTexture.height),
				new Vector2(0.5f, 0.5f));
		}
	}

	private Sprite GetProfilePicFromAtlas()
	{
		var atlas = MideRel.JellyServiceLocator.PirateKingsFacebook.FriendsAtlas;
		var rect = atlas.GetPixelRectByKey(MideRel.JellyServiceLocator.PirateKingsFacebook.ScopedUserId);
		return Sprite.Create(atlas.AtlasTexture,
		                     rect.Value,
		                     new Vector2(0.5f, 0.5f));
	}

	private void GetProfilePicFromFacebook()
	{
		var fb = MideRel.JellyServiceLocator.PirateKingsFacebook;
		// The profile sprite is replaced only when the picture loads; otherwise the previous
		// sprite stays.
		fb.LoadProfilePictureForScopedId(fb.ScopedUserId, textureData =>
			{
				if (textureData.DidLoad)
				{
				    _profileImg.sprite = Sprite.Create(textureData.Texture,
						new Rect(0, 0, textureData.Texture.width, textureData.Texture.height),
						new Vector2(0.5f, 0.5f));
				}
			});
	}
}
