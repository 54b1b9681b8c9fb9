using System.Collections.Generic;
using UnityEngine;

public class DarkBackgrounds : JellySingleton<DarkBackgrounds, DarkBackgrounds>
{
	public enum BackgroundType
	{
		PopupBackground,
		MapBackground
	}

	public GameObject PopupBackground;
	public GameObject MapBackground;

	private readonly HashSet<BackgroundType> _shownBackgrounds = new HashSet<BackgroundType>();

	public bool IsVisible
	{
		get { return _shownBackgrounds.Count > 0; }
	}

	public override void Init()
	{
	}

	public GameObject GetBackgroundObjByType(BackgroundType type)
	{
		return type == BackgroundType.MapBackground ? MapBackground : PopupBackground;
	}

	public void Show(BackgroundType type, int sortingOrder)
	{
		GameObject background = GetBackgroundObjByType(type);
		background.SetActive(true);
		_shownBackgrounds.Add(type);
	}

	public void Close(BackgroundType type)
	{
		GetBackgroundObjByType(type).SetActive(false);
		_shownBackgrounds.Remove(type);
	}
}
