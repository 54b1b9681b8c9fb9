// Stand-in for the Unity engine: MeshFilter, holding a mesh; mesh gives the filter's own copy, made on first use.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private bool _instanced;

		[field: SerializeField]
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				if (!_instanced || sharedMesh == null)
				{
					Mesh shared = sharedMesh;
					sharedMesh = new Mesh { name = shared != null ? shared.name + " Instance" : "", uv = shared?.uv ?? new Vector2[0] };
					_instanced = true;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				_instanced = false;
			}
		}
	}
}
