using UnityEngine;

public abstract class SelectableProfileItem : MonoBehaviour
{
	public byte Index;

	[SerializeField]
	protected SpriteRenderer Icon;

	protected abstract string IconPath { get; }

	public void SetIcon()
	{
		Icon.sprite = Resources.Load<Sprite>(string.Format(IconPath, Index));
	}

	private void OnMouseUpAsButton()
	{
		AvatarFlagSelector.Instance.SelectItem(this);
	}
}
