// Stand-in for the Unity engine's touch input: a tap on a GameObject runs what Unity runs for a touch on it.
namespace UnityEngine.StandIn
{
	public static class Pointer
	{
		/// <summary>Taps the object: OnMouseDown, OnMouseUp and OnMouseUpAsButton on its scripts.</summary>
		public static void Tap(GameObject target)
		{
			Input.Tap(target.transform.position);
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
					foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
						Engine.Call(mb, message);
		}
	}
}
