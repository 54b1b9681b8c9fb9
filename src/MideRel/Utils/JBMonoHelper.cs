using System;
using System.Collections;
using MideRel.Coroutines;
using MideRel.Extensions;
using UnityEngine;

namespace MideRel.Utils
{
    public class JBMonoHelper : MonoBehaviour
    {
        #region Public Events

        public event Action OnUpdateFrame;
        public event Action EverySecond;
        public event Action<bool> ApplicationPause;
        public event Action Destroyed;

        #endregion

        #region Private Fields

        private static JBMonoHelper _helperGameObject;
        private float _secondTimer;

        #endregion

        #region Public Static Properties

        public static JBMonoHelper HelperGameObject
        {
            get
            {
                if (_helperGameObject == null)
                {
                    var helper = new GameObject("JBMonoHelper");
                    DontDestroyOnLoad(helper);
                    _helperGameObject = helper.AddComponent<JBMonoHelper>();
                }

                return _helperGameObject;
            }
        }

        #endregion

        #region Public Methods

        public JellyCoroutine<T> StartJellyCoroutine<T>(IEnumerator routine)
        {
            var jellyCoroutine = new JellyCoroutine<T>(routine);
            StartCoroutine(jellyCoroutine);
            return jellyCoroutine;
        }

        public UnityEngine.Object InstantiatePrefab(UnityEngine.Object prefab)
        {
            return Instantiate(prefab);
        }

        #endregion

        #region Unity Messages

        private void Update()
        {
            OnUpdateFrame.SafeInvoke();

            _secondTimer += Time.deltaTime;
            if (_secondTimer >= 1f)
            {
                _secondTimer -= 1f;
                EverySecond.SafeInvoke();
            }
        }

        private void OnApplicationPause(bool didPause)
        {
            ApplicationPause.SafeInvoke(didPause);
        }

        private void OnDestroy()
        {
            Destroyed.SafeInvoke();
        }

        #endregion
    }
}
