// Stand-in for UnityEngine.EventSystems.PointerEventData: what a pointer event tells its handlers.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public PointerEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; }

		public GameObject pointerPress { get; set; }

		public Vector2 position { get; set; }

		public InputButton button { get; set; }
	}
}
