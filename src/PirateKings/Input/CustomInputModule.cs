using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PirateKings.Input
{
    public class CustomInputModule : UIBehaviour
    {
        private readonly List<GameObject> _modalObjects = new List<GameObject>();

        public bool IsEnabled { get; set; }

        public void SetModal(GameObject[] gameObjects)
        {
            _modalObjects.Clear();
            _modalObjects.AddRange(gameObjects);
        }

        public void AddModal(GameObject modalObject)
        {
            _modalObjects.Add(modalObject);
        }

        public void RemoveFromModal(GameObject modalObject)
        {
            _modalObjects.Remove(modalObject);
        }

        public void ClearModal()
        {
            _modalObjects.Clear();
        }
    }
}
