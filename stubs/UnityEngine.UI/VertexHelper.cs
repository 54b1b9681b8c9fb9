// Stand-in for UnityEngine.UI.VertexHelper: the vertices a Graphic builds for its mesh.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		private readonly List<UIVertex> _vertices = new List<UIVertex>();

		public int currentVertCount => _vertices.Count;

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = _vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			_vertices[i] = vertex;
		}

		internal void AddVert(UIVertex vertex)
		{
			_vertices.Add(vertex);
		}
	}
}
