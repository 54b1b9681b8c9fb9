// Stand-in for the Unity engine: Renderer, keeping its materials and visibility; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool _instanced;

		[field: SerializeField]
		public bool enabled { get; set; } = true;

		[SerializeField]
		private Material[] _materials = new Material[0];

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				_materials = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1];
				_materials[0] = value;
				_instanced = false;
			}
		}

		/// <summary>The renderer's own copy of its first material, made on first use as Unity does.</summary>
		public Material material
		{
			get
			{
				if (!_instanced)
				{
					Material shared = sharedMaterial;
					sharedMaterial = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material((Shader)null);
					_instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public bool isVisible => enabled && gameObject.activeInHierarchy;

		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}
}
