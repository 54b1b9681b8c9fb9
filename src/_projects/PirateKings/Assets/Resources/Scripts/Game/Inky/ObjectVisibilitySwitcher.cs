/*
 * Component that runs in the editor and at runtime, showing one object from a list chosen by a
 * float index and hiding the rest. When a joystick transform is assigned, each Update reads the
 * joystick's local position along the chosen axis, scaled by a factor, as the index. It also pins
 * the other two axes to zero, so the handle only slides along that axis. Objects are toggled only
 * when the index differs from the last applied value.
 */
using UnityEngine;

namespace PirateKings.Inky
{
    [ExecuteInEditMode]
    public class ObjectVisibilitySwitcher : MonoBehaviour
    {
        #region Enums

        public enum Axis
        {
            X,
            Y,
            Z
        }

        #endregion

        #region Fields

        [SerializeField] private Axis _axis;
        [SerializeField] private Transform _joystick;
        [SerializeField] private GameObject[] _availableObjects;

        /// <summary>
        /// Serialized and public, so it can be set in the Inspector or by other code when no
        /// joystick is assigned; the joystick overwrites it otherwise.
        /// </summary>
        [SerializeField] public float _currentIndex;

        /// <summary>
        /// Starts at 0, so an index of exactly 0 on the first Update changes no object until the
        /// value moves.
        /// </summary>
        private float _lastIndex;

        [SerializeField] private float _joystickFactor = 1.0f;

        #endregion

        #region Private

        private float GetJoystickInput()
        {
            float input;
            switch (_axis)
            {
                case Axis.X:
                {
                    Vector3 localPosition = _joystick.localPosition;
                    input = localPosition.x;
                    localPosition.y = 0.0f;
                    localPosition.z = 0.0f;
                    _joystick.localPosition = localPosition;
                    break;
                }
                case Axis.Y:
                {
                    Vector3 localPosition = _joystick.localPosition;
                    input = localPosition.y;
                    localPosition.x = 0.0f;
                    localPosition.z = 0.0f;
                    _joystick.localPosition = localPosition;
                    break;
                }
                case Axis.Z:
                {
                    Vector3 localPosition = _joystick.localPosition;
                    input = localPosition.z;
                    localPosition.x = 0.0f;
                    localPosition.y = 0.0f;
                    _joystick.localPosition = localPosition;
                    break;
                }
                default:
                input = 0.0f;
                break;
            }

            return input * _joystickFactor;
        }

        protected void Update()
        {
            if (_joystick != null)
            {
                _currentIndex = GetJoystickInput();
            }
            if (_lastIndex == _currentIndex)
            {
                return;
            }
            // Repeat wraps the index into [0, length) and Floor picks the slot: with 3 objects,
            // 4.7 gives 1.7 then 1, and -0.5 gives 2.5 then 2.
            float index = Mathf.Floor(Mathf.Repeat(_currentIndex, _availableObjects.Length));
            for (int objectIndex = 0; objectIndex < _availableObjects.Length; objectIndex++)
            {
                bool shouldActivate = objectIndex == index;
                _availableObjects[objectIndex].SetActive(shouldActivate);
            }

            _lastIndex = _currentIndex;
        }

        #endregion
    }
}
