// Stand-in for UnityEngine.EventSystems.EventSystem: the scene's event system, the current one and its selection.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; private set; }

		protected override void OnEnable()
		{
			current = this;
		}

		protected override void OnDisable()
		{
			if (current == this)
				current = null;
		}
	}
}
