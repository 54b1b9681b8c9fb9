/*
 * Serializable inspector entry that links a popup name to a prefab object and to the RectTransform
 * layer for it, exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    [Serializable]
    public class PopupNameTypeToPrefab
    {
        [SerializeField]
        private PopupNamesType _popupName;
        
        /// <summary>
        /// Typed as UnityEngine.Object, so any asset kind can be assigned here, not only a
        /// GameObject.
        /// </summary>
        [SerializeField]
        private UnityEngine.Object _prefabObject;
        
        [SerializeField]
        private RectTransform _popupLayer;

        public PopupNamesType PopupName
        {
            get { return _popupName; }
        }

        public UnityEngine.Object PrefabObject
        {
            get
            {
                return _prefabObject;
            }
        }

        public RectTransform PopupLayer
        {
            get
            {
                return _popupLayer;
            }
        }
    }
}
