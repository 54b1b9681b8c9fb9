/*
 * Keeps a copy of a mesh's UVs from before atlas remapping so they can be remapped again or
 * restored; SetUV records them only once, and ResetUV writes them back only after such a
 * recording.
 */
using UnityEngine;

namespace MideRel.Textures {
    [RequireComponent(typeof (MeshFilter))]
    public class JBTextureAtlasMonoHelper : MonoBehaviour {
        private MeshFilter _meshFilter;

        public Vector2[] OriginalUV { get; private set; }


        private void Awake() {
            if (_meshFilter == null) {
                _meshFilter = GetComponent<MeshFilter>();
            }
        }

        public void SetUV() {
            if (OriginalUV != null) {
                return;
            }

            if (_meshFilter == null) {
                _meshFilter = GetComponent<MeshFilter>();
            }

            if (_meshFilter.mesh == null) {
                return;
            }

            OriginalUV = _meshFilter.mesh.uv;
        }

        public void ResetUV() {
            if (OriginalUV == null) {
                return;
            }

            // _meshFilter is set at this point because OriginalUV is only assigned after SetUV has
            // fetched the filter.
            _meshFilter.mesh.uv = OriginalUV;
        }
    }
}
