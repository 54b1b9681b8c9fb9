// Stand-in for the Unity engine: RaycastHit, where a ray met a collider.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 normal)
		{
			this.collider = collider;
			this.normal = normal;
			point = collider.transform.position;
		}

		public Collider collider { get; }

		public Vector3 point { get; }

		public Vector3 normal { get; }

		public Transform transform => collider != null ? collider.transform : null;
	}
}
