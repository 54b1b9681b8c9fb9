using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JaldeLia.TestingAutomation.Queries.Extended
{
    /// <summary>
    /// Finds game objects by type or by name and reads the extra data requested from each of them.
    /// </summary>
    public class TargetedQuery
    {
        private readonly ComponentPropertyGetter _propertyGetter = new ComponentPropertyGetter();

        public ExtendedQueryResult[] GetResultsForMultipleObjectsByType(string type, List<ExtraDataRequest> extraDataRequests)
        {
            var typeClass = Type.GetType(type);
            if (typeClass == null)
            {
                return new ExtendedQueryResult[0];
            }

            var gameObjects = UnityEngine.Object.FindObjectsOfType(typeClass).OfType<Component>().Select(c => c.gameObject);
            return GetResults(gameObjects, extraDataRequests);
        }

        public ExtendedQueryResult[] GetResultsForMultipleObjectsByName(string name, List<ExtraDataRequest> extraDataRequests)
        {
            var gameObjects = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject);
            return GetResults(gameObjects, extraDataRequests);
        }

        private ExtendedQueryResult[] GetResults(IEnumerable<GameObject> gameObjects, List<ExtraDataRequest> extraDataRequests)
        {
            var results = new List<ExtendedQueryResult>();
            foreach (var gameObject in gameObjects)
            {
                var data = new Dictionary<string, string>();
                foreach (var request in extraDataRequests)
                {
                    var target = request.GameObjectPath == null ? gameObject.transform : gameObject.transform.Find(request.GameObjectPath);
                    var value = target == null ? null : _propertyGetter.GetComponentMemberValue(target.gameObject, request.ComponentTypeFullName, request.Member);
                    if (value != null)
                    {
                        data[request.Title] = value.ToString();
                    }
                }

                results.Add(new ExtendedQueryResult(gameObject, data));
            }

            return results.ToArray();
        }
    }
}
