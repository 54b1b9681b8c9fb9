using System;
using System.Collections.Generic;
using System.Reflection;
using JaldeLia.TestingAutomation.Queries.Extended;
using UnityEngine;

/// <summary>
/// A query handler that retrieves data about the premium shop items.
/// </summary>
public partial class PremiumShopItemsQueryHandler : ExtendedQueryHandler
{
    /// <summary>
    /// A flag to be used for retrieving private variables.
    /// </summary>
    private const BindingFlags BINDING_FLAGS = BindingFlags.Public |
                                               BindingFlags.NonPublic |
                                               BindingFlags.Instance;
    
    /// <summary>
    /// A map holding additional data values (key = title, value = value.
    /// </summary>
    private Dictionary<string, string> _extraData;

    /// <inheritdoc />
    public override string Name { get { return "PremiumShopItems"; } }

    /// <summary>
    /// Retrieve and bind additional extra data from an game object (components properties and values).
    /// </summary>
    /// <param name="baseGameObject">The base game object we want to either start looking from or check in itself.</param>
    /// <param name="extraDataRequests">An additional data request.</param>
    /// <param name="results">The results collection.</param>
    private void GetPremiumShopExtraData(GameObject baseGameObject, 
                                         List<ExtraDataRequest> extraDataRequests,
                                         List<ExtendedQueryResult> results)
    {
        _extraData = new Dictionary<string, string>();
        foreach (var extraDataRequest in extraDataRequests)
        {
            var gameObject = FindInHierarchy(baseGameObject, extraDataRequest.GameObjectPath);
            var componentType = Type.GetType(extraDataRequest.ComponentTypeFullName);
            var member = extraDataRequest.Member;
            var value = GetMemberValue(gameObject, componentType, member);
            AddExtraData(extraDataRequest.Title, value);
        }
        
        results.Add(new ExtendedQueryResult(baseGameObject.gameObject, _extraData));
    }

    /// <summary>
    /// Finds a game object in a given hierarchy path or in the same game object.
    /// </summary>
    /// <param name="baseGameObject">The based game object.</param>
    /// <param name="path">The object path.</param>
    /// <returns><see cref="GameObject"/>.</returns>
    private GameObject FindInHierarchy(GameObject baseGameObject, string path)
    {
        return path == null ? baseGameObject : baseGameObject.transform.Find(path).gameObject;
    }
    
    /// <summary>
    /// Retrieves a value of a component's member given the component type and member.
    /// </summary>
    /// <param name="gameObject">The game object.</param>
    /// <param name="componentType">The component type (full name).</param>
    /// <param name="member">The member.</param>
    /// <returns>An object representing the value of the member.</returns>
    private string GetMemberValue(GameObject gameObject, Type componentType, string member)
    {
        if (!gameObject.activeSelf || componentType == null)
        {
            return null;
        }

        // Extract the component from the game object.
        var component = gameObject.GetComponent(componentType);
        if (component == null)
        {
            return null;
        }

        // Extract the member value from the component.
        var stateField = componentType.GetField(member, BINDING_FLAGS);
        var stateFieldValue = stateField?.GetValue(component);
        return stateFieldValue != null ? stateFieldValue.ToString() : null;
    }
    
    /// <summary>
    /// Adds a set of extra data to the results container.
    /// </summary>
    /// <param name="title">The title of the data.</param>
    /// <param name="value">The value of the data.</param>
    private void AddExtraData(string title, string value)
    {
        _extraData[title] = value;
    }
}
