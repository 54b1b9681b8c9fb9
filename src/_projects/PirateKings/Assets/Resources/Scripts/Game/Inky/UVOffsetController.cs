/*
 * Each frame, scrolls the texture offset of chosen material properties on a set of renderers to
 * follow a joystick transform's local position. The position is scaled by a sensitivity and
 * optionally mirrored per axis. The renderers' per-renderer material instances are created lazily
 * and cached in one array.
 */
using UnityEngine;

namespace PirateKings.Inky
{
    public class UVOffsetController : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Renderer[] _controlledRenderers;
        [SerializeField] private string[] _targetTextures = { "_MainTex" };
        [SerializeField] private bool _invertY = false;
        [SerializeField] private bool _invertX = false;
        [SerializeField] private float _joystickSensitivity = 1f;

        [SerializeField] private Transform _joystickTransform;

        private Material[] _materialInstances;

        #endregion

        #region Private

        /// <summary>
        /// Returns an empty array when there are no renderers. Reading Renderer.material gives each
        /// renderer its own material instance, so the offsets change only these renderers.
        /// </summary>
        private Material[] MaterialInstances
        {
            get
            {
                if (_controlledRenderers == null || _controlledRenderers.Length == 0)
                {
                    return new Material[0];
                }

                // The cache is rebuilt when the renderer count no longer matches. Only the count
                // is compared, not which renderers are present.
                if (_materialInstances == null || _materialInstances.Length != _controlledRenderers.Length)
                {
                    int numOfRenderers = _controlledRenderers.Length;
                    _materialInstances = new Material[numOfRenderers];
                    for (int index = 0; index < numOfRenderers; index++)
                    {
                        Renderer renderer = _controlledRenderers[index];
                        _materialInstances[index] = renderer.material;
                    }
                }

                return _materialInstances;
            }
        }

        protected void Update()
        {
            if (_controlledRenderers == null || _controlledRenderers.Length == 0)
            {
                return;
            }

            // The Vector3 is scaled and then converted to a Vector2, dropping z. For example, a
            // localPosition of (0.2, -0.1, 5) at sensitivity 2 gives an offset of (0.4, -0.2).
            Vector2 offset = _joystickTransform.localPosition * _joystickSensitivity;
            if (_invertY)
            {
                offset.y *= -1;
            }

            if (_invertX)
            {
                offset.x *= -1;
            }

            foreach (Material materialInstance in MaterialInstances)
            {
                foreach (string targetTexture in _targetTextures)
                {
                    // The same offset is applied to every listed texture property, "_MainTex" by
                    // default.
                    materialInstance.SetTextureOffset(targetTexture, offset);
                }
            }
        }

        #endregion
    }
}
