// Stand-in for 2D Toolkit: tk2dCamera, the camera that shows the sprites at a native resolution.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera _instance;

	public int nativeResolutionHeight = 960;

	public static tk2dCamera Instance => _instance != null ? _instance : (_instance = FindObjectOfType<tk2dCamera>());

	public Rect ScreenExtents
	{
		get
		{
			float height = nativeResolutionHeight;
			float width = height * Screen.width / Screen.height;
			return new Rect(-width / 2f, -height / 2f, width, height);
		}
	}
}
