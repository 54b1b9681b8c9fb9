// Stand-in for UnityEngine.LayerMask: layer names as the project's settings would define them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		// The project's layer settings are not here: a name the code asks for gets the next free user layer.
		public static int NameToLayer(string layerName)
		{
			lock (_layers)
			{
				int layer = _layers.IndexOf(layerName);
				if (layer < 0 && _layers.Count < 32 && !string.IsNullOrEmpty(layerName))
				{
					_layers.Add(layerName);
					layer = _layers.Count - 1;
				}
				return layer;
			}
		}
	}
}
