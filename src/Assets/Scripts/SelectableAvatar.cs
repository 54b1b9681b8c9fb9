using MideRel;
using PirateKings.Utils;

public class SelectableAvatar : SelectableProfileItem
{
	protected override string IconPath
	{
		get { return "Avatars/avatar_{0}"; }
	}

	public void SetFacebookIcon()
	{
		ProfileImageHelper.GetFacebookProfileImage(JellyServiceLocator.PirateKingsFacebook.ScopedUserId, (sprite, scopedId) => Icon.sprite = sprite);
	}
}
