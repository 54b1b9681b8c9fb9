// Stand-in for the Unity engine's touch input: a tap on a GameObject runs what Unity runs for a touch on it.
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	public static class Pointer
	{
		private static GameObject _target;
		private static int _releaseFrame = int.MaxValue;

		/// <summary>The object the host touched, while the touch lasts: from the frame it goes down to the frame after it goes up.</summary>
		public static GameObject Target => _target != null && Time.frameCount - 2 <= _releaseFrame ? _target : null;

		/// <summary>Taps the object: the touch goes down and up (see Press and Release).</summary>
		public static void Tap(GameObject target)
		{
			Press(target);
			Release();
		}

		/// <summary>A touch goes down on the object: OnMouseDown on its scripts.</summary>
		public static void Press(GameObject target)
		{
			Input.Press(target.transform.position);
			_target = target;
			_releaseFrame = int.MaxValue;
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
					Engine.Call(mb, "OnMouseDown");
		}

		/// <summary>The touch goes up: OnMouseUp and OnMouseUpAsButton on the touched object's scripts, then, unless its graphic
		/// is no raycast target, OnPointerClick on the nearest object up its parents that has click handlers.</summary>
		public static void Release()
		{
			GameObject target = _target;
			Input.Release();
			_releaseFrame = Time.frameCount;
			if (target == null)
				return;
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
					foreach (string message in new[] { "OnMouseUp", "OnMouseUpAsButton" })
						Engine.Call(mb, message);
			Graphic graphic = target.GetComponent<Graphic>();
			if (graphic != null && !graphic.raycastTarget)
				return;
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				IPointerClickHandler[] handlers = t.gameObject.GetComponents<IPointerClickHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled).ToArray();
				if (handlers.Length == 0)
					continue;
				var data = new PointerEventData(EventSystem.current) { pointerPress = t.gameObject, position = Input.mousePosition };
				foreach (IPointerClickHandler handler in handlers)
				{
					try
					{
						handler.OnPointerClick(data);
					}
					catch (System.Exception e)
					{
						Debug.LogException(e);
					}
				}
				return;
			}
		}

		/// <summary>A swipe: the touch goes down at one point (on the target, if any), moves to the other the next frame and goes up
		/// there once it rests, each point given in fractions of the screen's width and height from its bottom left, as Unity's
		/// screen points are.</summary>
		public static void Swipe(Vector2 from, Vector2 to, GameObject target = null)
		{
			_target = target;
			_releaseFrame = Time.frameCount + 2;
			Input.Press(new Vector3(from.x * Screen.width, from.y * Screen.height, 0f));
			Input.Release(new Vector3(to.x * Screen.width, to.y * Screen.height, 0f));
		}

		/// <summary>Types text on the touch keyboard: it goes to the focused input field.</summary>
		public static void Type(string text)
		{
			InputField.focused?.Type(text);
		}
	}
}
