/*
 * Each frame, picks a base UV offset from a list by a float index and adds the joystick's
 * optionally mirrored local position. It writes the sum as the texture offset of chosen properties
 * on per-renderer material instances, which are cached the same way UVOffsetController caches
 * them.
 */
using UnityEngine;

namespace PirateKings.Inky
{
    public class UVOffsetSwitcher : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Transform _joystick;
        [SerializeField] private Vector2[]_availableOffsets;
        [SerializeField] private Renderer[] _controlledRenderers;
        /// <summary>
        /// A float, so the index can be moved continuously, for example by animation. Update wraps
        /// it and floors it to choose an entry.
        /// </summary>
        [SerializeField] public float _currentIndex;
        [SerializeField] private string[] _targetTextures = {"_MainTex"};
        [SerializeField] private bool _invertY = false;
        [SerializeField] private bool _invertX = false;

        private Material[] _materialInstances;

        #endregion

        #region Private

        private Material[] MaterialInstances
        {
            get
            {
                if (_controlledRenderers == null || _controlledRenderers.Length == 0)
                {
                    return new Material[0];
                }
                
                // The cache is rebuilt only when the renderer count changes.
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
            // Wraps and floors the index. For example, 5.7 with four offsets gives 5.7 % 4 = 1.7,
            // which selects entry 1.
            int index = (int)Mathf.Floor(_currentIndex % _availableOffsets.Length);

            Vector2 offset = _joystick.localPosition;
            if (_invertY)
            {
                offset.y *= -1;
            }
            if (_invertX)
            {
                offset.x *= -1;
            }
            // The joystick shift is added to the chosen base offset. For example, base (0.5, 0)
            // and a joystick at (0.1, 0.2) give (0.6, 0.2).
            Vector2 textureOffset = _availableOffsets[index] + offset;
            foreach (Material materialInstance in MaterialInstances)
            {
                foreach (string targetTexture in _targetTextures)
                {
                    materialInstance.SetTextureOffset(targetTexture, textureOffset);
                }
            }
        }
        #endregion
    }
}
