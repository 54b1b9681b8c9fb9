using UnityEngine;

namespace JaldeLia.TestingAutomation.Queries
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The path of the game object in the hierarchy, from its root, names joined by '/'.
        /// </summary>
        public static string GetHierarchyString(this GameObject gameObject)
        {
            var path = gameObject.name;
            for (var parent = gameObject.transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }

            return path;
        }
    }
}
