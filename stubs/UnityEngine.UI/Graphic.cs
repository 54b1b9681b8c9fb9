// Stand-in for UnityEngine.UI.Graphic: a UI element's colour, raycast target and mesh; the mesh is built again (through
// OnPopulateMesh) whenever it is made dirty while active. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		private Color _color = Color.white;
		[SerializeField]
		private bool _raycastTarget = true;
		[SerializeField]
		private Material _material;

		public virtual Color color
		{
			get { return _color; }
			set
			{
				_color = value;
				SetVerticesDirty();
			}
		}

		public bool raycastTarget
		{
			get { return _raycastTarget; }
			set { _raycastTarget = value; }
		}

		public virtual Material material
		{
			get { return _material; }
			set
			{
				_material = value;
				SetMaterialDirty();
			}
		}

		public RectTransform rectTransform => (RectTransform)transform;

		protected override void OnEnable()
		{
			base.OnEnable();
			SetVerticesDirty();
		}

		public virtual void SetVerticesDirty()
		{
			if (!IsActive())
				return;
			OnPopulateMesh(new VertexHelper());
		}

		public virtual void SetMaterialDirty()
		{
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			foreach (Vector2 corner in new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) })
				vh.AddVert(new UIVertex { position = corner, color = color });
		}
	}
}
