// Stand-in for UnityEngine.UIVertex: a vertex of a UI graphic's mesh.
namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector4 tangent;
	}
}
