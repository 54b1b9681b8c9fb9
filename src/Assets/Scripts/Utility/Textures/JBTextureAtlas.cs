/*
 * Packs several textures into one atlas texture with a shared material and maps meshes onto single
 * sub-images by rewriting their UVs. The constructor does the packing and, when given one key per
 * texture, builds key lookups for UV-space and pixel-space rects. Remapping a mesh attaches a
 * helper that keeps its original UVs, so each later remap starts from those rather than from
 * already shrunk coordinates.
 */
using System.Collections.Generic;
using MideRel.Logs;
using UnityEngine;

namespace MideRel.Textures {
    /// <summary>
    /// A helper class to make a Texture2D atlas out of several textures.
    /// (!must have "Read/Write Enabled" true on texture import settings!)
    /// </summary>
    public class JBTextureAtlas {
        #region Constants

        private const int DEFAULT_ATLAS_PADDING_PIXELS = 5;
        private const int MAX_TEXTURE_WIDTH = 2048;
        private const int MAX_TEXTURE_HEIGHT = 2048;

        #endregion Constants

        #region Variables

        /// <summary>
        /// Maps each key to its rect in 0..1 UV space and to the same rect in atlas pixels; both
        /// maps stay null unless the constructor got as many keys as packed rects.
        /// </summary>
        private readonly Dictionary<string, Rect> _atlasUvLookup;
        private readonly Dictionary<string, Rect> _atlasPixelLookup;

        private readonly Rect[] _uvAtlasRects;
        private readonly Rect[] _pixelAtlasRects;

        #endregion Variables


        #region Properties

        public Texture2D AtlasTexture { get; private set; }

        public Material AtlasMaterial { get; private set; }

        #endregion Properties


        #region Constructor

        public JBTextureAtlas(string[] keys, Texture2D[] textures, Shader shaderToUse = null) {
            // With no textures the constructor stops early, leaving the texture, material and
            // lookups null, so every public method then returns null or does nothing.
            if (textures == null || textures.Length == 0) {
                JellyLog.Log("JBTextureAtlas: Tried to pack a null or empty texture array.", LogLevelType.Warn);
                return;
            }

            AtlasTexture = new Texture2D(MAX_TEXTURE_WIDTH, MAX_TEXTURE_HEIGHT, TextureFormat.ARGB32, false);

            // PackTextures resizes AtlasTexture to fit, up to 4096 pixels a side with 5 pixels of
            // padding, and returns one UV rect per texture in input order; passing true makes the
            // atlas unreadable from script afterwards.
            _uvAtlasRects = AtlasTexture.PackTextures(textures, DEFAULT_ATLAS_PADDING_PIXELS, 4096, true);
            _pixelAtlasRects = new Rect[_uvAtlasRects.Length];

            const string defaultShader = "Diffuse";
            AtlasMaterial = new Material(shaderToUse ?? Shader.Find(defaultShader)) { mainTexture = AtlasTexture };

            // Keys pair with textures by position, so null keys or a count mismatch skip building
            // the lookups and leave only index access.
            if (keys != null && keys.Length == _uvAtlasRects.Length) {
                _atlasUvLookup = new Dictionary<string, Rect>(_uvAtlasRects.Length);
                _atlasPixelLookup = new Dictionary<string, Rect>();

                for (int i = 0; i < _uvAtlasRects.Length; i++) {
                    _pixelAtlasRects[i] = ConvertUvRectToPixelRect(_uvAtlasRects[i], AtlasTexture.width, AtlasTexture.height);

                    string key = keys[i];
                    // On a repeated key the first texture keeps it and an error is logged for each
                    // dictionary; the later texture remains reachable only by index.
                    if (_atlasUvLookup.ContainsKey(key)) {
                        Debug.LogError("Duplicate key: " + keys[i]);
                    }
                    else {
                        _atlasUvLookup.Add(keys[i], _uvAtlasRects[i]);
                    }

                    if (_atlasPixelLookup.ContainsKey(key)) {
                        Debug.LogError("Duplicate key: " + keys[i]);
                    }
                    else {
                        _atlasPixelLookup.Add(keys[i], _pixelAtlasRects[i]);
                    }
                }
            }
        }

        #endregion Constructor


        #region Private Methods

        /// <summary>
        /// Scales a normalised rect by the atlas size: for example, (0.5, 0, 0.25, 0.5) on a
        /// 2048x2048 atlas gives x 1024, y 0, width 512 and height 1024.
        /// </summary>
        private Rect ConvertUvRectToPixelRect(Rect uvRect, int width, int height) {
            return new Rect {
                x = uvRect.x*width,
                y = uvRect.y*height,
                width = uvRect.width*width,
                height = uvRect.height*height
            };
        }

        private int CalculateWidth(Texture2D[] textures) {
            var width = 0;

            for (int i = 0; i < textures.Length; i++) {
                width += textures[i].width;
            }

            return width;
        }

        private int CalculateHeight(Texture2D[] textures) {
            var height = 0;

            for (int i = 0; i < textures.Length; i++) {
                height += textures[i].height;
            }

            return height;
        }

        #endregion Private Methods


        #region Public Methods

        public void SetMeshSpriteByKey(MeshRenderer renderer, string key) {
            Rect? rect = GetRectByKey(key);
            if (!rect.HasValue) {
                JellyLog.Log("SetMeshSpriteByKey: No such key found {0}.", LogLevelType.Warn, key);
                return;
            }

            SetMeshUVAndMaterialForSprite(rect.Value, renderer);
        }

        public void SetMeshSpriteByIndex(MeshRenderer renderer, int spriteIndex) {
            if (_uvAtlasRects == null || spriteIndex < 0 || spriteIndex >= _uvAtlasRects.Length) {
                JellyLog.Log("SetMeshSpriteByIndex: No such index found {0}.", LogLevelType.Warn, spriteIndex);
                return;
            }

            SetMeshUVAndMaterialForSprite(_uvAtlasRects[spriteIndex], renderer);
        }

        private void SetMeshUVAndMaterialForSprite(Rect uvRect, MeshRenderer renderer) {
            if (renderer == null || AtlasMaterial == null) {
                return;
            }

            var meshFilter = renderer.GetComponent<MeshFilter>();
            if (meshFilter == null) {
                return;
            }

            // Reading mesh gives this renderer its own mesh instance, so the UVs written below do
            // not change other objects that share the mesh asset.
            Mesh mesh = meshFilter.mesh;
            if (mesh == null) {
                return;
            }

            renderer.material = AtlasMaterial;

            Vector2[] originalUv = null;

            // Without the stored originals, a second call would squeeze already remapped UVs into
            // a rect within a rect.
            JBTextureAtlasMonoHelper helper = renderer.GetComponent<JBTextureAtlasMonoHelper>();
            if (helper == null) {
                JBTextureAtlasMonoHelper textureAtlasMonoHelper = renderer.gameObject.AddComponent<JBTextureAtlasMonoHelper>();
                textureAtlasMonoHelper.SetUV();

                originalUv = mesh.uv;
            }
            else {
                originalUv = helper.OriginalUV;
            }

            var newUv = new Vector2[originalUv.Length];

            for (int i = 0; i < newUv.Length; i++) {
                Vector2 uv = originalUv[i];

                // With a rect x of 0.5 and a width of 0.25, a u of 0 becomes 0.5 and a u of 1
                // becomes 0.75.
                newUv[i] = new Vector2(uv.x * uvRect.width + uvRect.x, uv.y * uvRect.height + uvRect.y);
            }

            mesh.uv = newUv;
        }

        public Rect? GetRectByKey(string key) {
            // Returns null when nothing was packed, when no key lookup exists, or when the key is
            // unknown.
            if (AtlasTexture == null || _uvAtlasRects == null || _atlasUvLookup == null) {
                return null;
            }

            Rect rect;
            if (_atlasUvLookup.TryGetValue(key, out rect)) {
                return rect;
            }

            return null;
        }

        public Rect? GetPixelRectByKey(string key) {
            if (AtlasTexture == null || _pixelAtlasRects == null || _atlasPixelLookup == null) {
                return null;
            }

            Rect rect;
            if (_atlasPixelLookup.TryGetValue(key, out rect)) {
                return rect;
            }

            return null;
        }

        #endregion Public Methods
    }
}
