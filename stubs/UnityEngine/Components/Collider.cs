// Stand-in for the Unity engine: Collider. There is no geometry here: a ray hits the collider of the object that the host
// tapped (StandIn.Pointer.Target) while that touch lasts, unless a zero scale leaves it no surface.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Collider : Component
	{
		[field: SerializeField]
		public bool enabled { get; set; } = true;

		public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (Pointer.Target != gameObject || !enabled || !gameObject.activeInHierarchy || transform.lossyScale.x == 0f || transform.lossyScale.y == 0f)
				return false;
			hitInfo = new RaycastHit(this, -ray.direction);
			return true;
		}
	}
}
