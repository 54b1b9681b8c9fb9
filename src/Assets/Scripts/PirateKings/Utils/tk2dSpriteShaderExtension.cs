/*
 * Adds an extension method that sets the shader on a tk2dSprite's renderer material to one that
 * the static constructor looks up once by name and caches.
 */
using UnityEngine;

namespace PirateKings.Utils
{
    public static class tk2dSpriteShaderExtension
    {
        private static Shader _blendVertexColorShader;

        static tk2dSpriteShaderExtension()
        {
            _blendVertexColorShader = Shader.Find("tk2d/BlendVertexColor");
        }

        public static void RefreshShader(this tk2dSprite target)
        {
            Renderer renderer = target.GetComponent<Renderer>();
            renderer.material.shader = _blendVertexColorShader;
        }
    }
}
