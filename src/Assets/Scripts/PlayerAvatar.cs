using PirateKings.Utils;
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
	private const string AvatarSpritePath = "Avatars/avatar_{0}";

	public SpriteRenderer ProfilePicture;
	public GameObject Flag;
	public GameObject Crown;
	public exSpriteFont Name;

	private SimplePlayer _player;
	private bool _showCrown;
	private bool _showFlag;
	private bool _showName;

	public void Show(SimplePlayer player, bool showCrown, bool showFlag, bool showName)
	{
		SetProfile(player, showCrown, showFlag, showName);
		gameObject.SetActive(true);
	}

	public void Show(SimplePlayer player, bool showCrown, bool showFlag, bool showName, Vector3 position)
	{
		transform.position = position;
		Show(player, showCrown, showFlag, showName);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetProfile(SimplePlayer player, bool showCrown, bool showFlag, bool showName)
	{
		_player = player;
		_showCrown = showCrown;
		_showFlag = showFlag;
		_showName = showName;
		Crown.SetActive(showCrown);
		Flag.SetActive(showFlag);
		Name.gameObject.SetActive(showName);
		if (player == null)
			return;
		Name.text = player.Name;
		Name.Commit();
		if (player.FBID != 0)
			SetAvatar(EnterPirateNamePopup.FB_AVATAR_ID, player.FBID);
		else
			ProfileImageHelper.GetPlayerAvatar(player.PirateAvatar, sprite => ProfilePicture.sprite = sprite);
	}

	public void SetAvatar(byte avatarId, long fbId)
	{
		string scopedId = fbId.ToString();
		ProfileImageHelper.GetFacebookProfileImage(scopedId, (sprite, id) =>
		{
			if (id == scopedId)
				ProfilePicture.sprite = sprite;
		});
	}

	public void SetAvatar(byte avatarId)
	{
		ProfilePicture.sprite = Resources.Load<Sprite>(string.Format(AvatarSpritePath, avatarId));
	}

	public void CopyProfile(PlayerAvatar other)
	{
		SetProfile(other._player, other._showCrown, other._showFlag, other._showName);
		ProfilePicture.sprite = other.ProfilePicture.sprite;
	}
}
