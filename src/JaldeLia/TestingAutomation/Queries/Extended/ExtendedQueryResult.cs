/*
 * Holds a game object found by a query with string key/value data; QueryEngine copies each pair
 * into that object's result Members, overwriting any read member with the same key.
 */
using System.Collections.Generic;
using UnityEngine;
namespace JaldeLia.TestingAutomation.Queries.Extended
{
    /// <summary>
    /// Return value from an extended query.
    /// </summary>
    public class ExtendedQueryResult
    {
        public readonly GameObject GameObject;

        public readonly Dictionary<string, string> AdditionalData;

        public ExtendedQueryResult(GameObject gameObject, Dictionary<string, string> data)
        {
            GameObject = gameObject;
            AdditionalData = data;
        }

        /// <summary>
        /// Supplies an empty dictionary so AdditionalData is not null here and the copy loop adds
        /// nothing.
        /// </summary>
        public ExtendedQueryResult(GameObject gameObject) : this(gameObject, new Dictionary<string, string>()) { }
    }
}
