using UnityEngine;

namespace MideRel.Extensions
{
    public static class MaterialExtensions
    {
        public static void RefreshSpineSceletonShader(this Material material)
        {
            if (material != null && material.shader != null)
            {
                material.shader = Shader.Find(material.shader.name);
            }
        }
    }
}
