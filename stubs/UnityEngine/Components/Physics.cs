// Stand-in for the Unity engine: Physics. There is no geometry here: a ray hits the enabled collider of the object that
// the host tapped (StandIn.Pointer.Target) while that touch lasts, if the object's layer is in the mask.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Physics
	{
		private const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			GameObject target = Pointer.Target;
			if (target == null || (layerMask & (1 << target.layer)) == 0)
				return false;
			foreach (Collider collider in target.GetComponents<Collider>())
				if (collider.Raycast(ray, out hitInfo, maxDistance))
					return true;
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
	}
}
