using UnityEngine;

public class Profile : JellySingleton<Profile, Profile>
{
	public GameObject Editor;

	public bool EditorWasOpened { get; private set; }

	public override void Init()
	{
	}

	public void OpenEditor()
	{
		EditorWasOpened = true;
		Editor.SetActive(true);
		AvatarFlagSelector.Instance.ViewAvatars();
	}

	public void CancelEditor()
	{
		AvatarFlagSelector.Instance.ResetProfileAvatar();
		CloseEditor();
	}

	public void CloseEditor()
	{
		EditorWasOpened = false;
		Editor.SetActive(false);
	}
}
