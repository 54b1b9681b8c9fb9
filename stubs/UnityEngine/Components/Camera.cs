// Stand-in for the Unity engine: Camera. Nothing is drawn; screen and world points map one to one, and a ray from a screen
// point runs along the camera's forward axis.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged "MainCamera", else the first camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = FindObjectsOfType<Camera>();
				return cameras.FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return position;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(position, transform.forward);
		}
	}
}
