/*
 * A MonoBehaviour base with three helpers: an Invoke that takes a delegate, a component lookup
 * typed by interface, and a scene-wide search for behaviours that implement an interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MideRel.Misc
{
    public class JellyBehavior : MonoBehaviour
    {
        #region Public Methods

        public void Invoke(Action action, float time)
        {
            // Only the delegate's method name is passed on, so Unity looks up a method of that
            // name on this component; the delegate's target object is not used.
            Invoke(action.Method.Name, time);
        }

        public TInterface GetInterfaceComponent<TInterface>() where TInterface : class
        {
            return GetComponent(typeof(TInterface)) as TInterface;
        }

        public static List<TInterface> FindObjectsOfInterface<TInterface>() where TInterface : class
        {
            var monoBehaviours = FindObjectsOfType(typeof(MonoBehaviour));
            var result = new List<TInterface>();

            for (var i = 0; i < monoBehaviours.Length; i++)
            {
                var behaviour = monoBehaviours[i] as TInterface;

                if (behaviour != null)
                {
                    result.Add(behaviour);
                }
            }

            return result;
        }

        #endregion
    }
}
