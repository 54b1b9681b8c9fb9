// Stand-in for the Unity engine: BoxCollider, a collider with a box's size.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		[field: SerializeField]
		public Vector3 size { get; set; } = Vector3.one;

		public Vector3 center { get; set; }

		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
	}
}
