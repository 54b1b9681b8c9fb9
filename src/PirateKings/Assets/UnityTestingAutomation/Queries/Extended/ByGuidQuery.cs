using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MideRel.Extensions;
using JaldeLia.TestingAutomation.Queries.Extended;

/// <summary>
/// a query handler that retrieves data about a game object and its components by giving its guid ID
/// </summary>
public class ByGuidQuery : ByGuidQueryHandler
{
    private const BindingFlags BINDING_FLAGS = BindingFlags.Public |
                                               BindingFlags.NonPublic |
                                               BindingFlags.Instance;
    private const string UNITYTEXT_TEXT_MEMBER = "m_Text";
    private const string EXSPRITEFONT_TEXT_MEMBER = "text_";
    private const string TEXTMESHPROUGUI_TEXT_MEMBER = "m_text";

    private Dictionary<string, string> _extraData;
    /// <summary>
    /// This list is shared across calls and cleared at the start of each one. The caller gets a
    /// copy from ToArray, so a later call does not change an array returned earlier.
    /// </summary>
    private readonly List<ExtendedQueryResult> _results;

    /// <inheritdoc />
    public override string Name { get { return "ByGuid"; } }

    /// <summary>
    /// CTOR: ByGuidQuery
    /// </summary>
    public ByGuidQuery()
    {
        _results = new List<ExtendedQueryResult>();
    }

    /// <summary>
    /// retrieves the data from all the game objects with the targeted GUID
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public override ExtendedQueryResult[] GetResultsForMultipleObjectsByGuid(string guid)
    {
        var targetedGameObjects = GetGameObjectsByGUID(guid);
        if (targetedGameObjects == null)
        {
            return new ExtendedQueryResult[0];
        }
        
        // With no matching objects the array is empty, and an empty result array comes back.
        var extraData = GetExtraDataFromMultipleSources(targetedGameObjects);

        return extraData;
    }

    /// <summary>
    /// Searches the game objects in the hierarchy that has the targeted GUID attached using the TestObject component
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    private GameObject[] GetGameObjectsByGUID(string guid)
    {
        // This finds components on active objects only, so an AutomationTestObject on an inactive
        // object is never matched.
        AutomationTestObject[] monoCollection = GameObject.FindObjectsOfType<AutomationTestObject>();
        List<GameObject> results = new List<GameObject>();

        foreach (AutomationTestObject component in monoCollection)
        {
            // Matching ignores case, so ab12 and AB12 are the same ID. Every object carrying the
            // ID is returned, in the order found.
            if (component.ID.Equals(guid, System.StringComparison.InvariantCultureIgnoreCase))
            {
                results.Add(component.gameObject);
            }
        }
        return results.ToArray();
    }

    /// <summary>
    /// retrieves the game objects linked to the same GUID
    /// </summary>
    /// <param name="targetedGameObjects"></param>
    /// <returns></returns>
    private ExtendedQueryResult[] GetExtraDataFromMultipleSources(GameObject[] targetedGameObjects)
    {
        _results.Clear();
        foreach (var targetedGameObject in targetedGameObjects)
        {
            GetExtraData(targetedGameObject);
        }

        return _results.ToArray();
    }

    /// <summary>
    /// Gets extra data from the game object and adds it in a list of game objects and their members
    /// </summary>
    /// <param name="targetedGameObject"></param>
    private void GetExtraData(GameObject targetedGameObject)
    {
        // Each object needs a new dictionary because its result keeps a reference to it. Reusing
        // one would make all results share the last object's data.
        _extraData = new Dictionary<string, string>();

        HandleText(targetedGameObject);

        _results.Add(new ExtendedQueryResult(targetedGameObject, _extraData));
    }

    /// <summary>
    /// Handles any game object with different types of text classes
    /// </summary>
    /// <param name="targetedGameObject"></param>
    private void HandleText(GameObject targetedGameObject)
    {
        // Order matters because each handler writes the same keys, so a later one overwrites an
        // earlier one. With Text and exSpriteFont on one object, the Text key comes from
        // exSpriteFont but TextAlpha stays from Text.
        HandleUnityText(targetedGameObject);
        HandleExSpriteFontText(targetedGameObject);
        HandleTextMeshPro(targetedGameObject);
    }

    /// <summary>
    /// HandleUnityText
    /// </summary>
    /// <param name="targetedGameObject"></param>
    private void HandleUnityText(GameObject targetedGameObject)
    {
        Text component = targetedGameObject.gameObject.GetComponent<Text>();

        if (component == null)
        {
            return;
        }

        string foundText = component.text;
        AddExtraData("Text", foundText);

        var isActive = component.isActiveAndEnabled;
        AddExtraData("TextIsActive", isActive.ToString());

        var alpha = component.color.a;
        // The alpha is formatted with the current culture, so 0.5 may appear as 0,5 in some
        // locales.
        AddExtraData("TextAlpha", alpha.ToString());
    }

    /// <summary>
    /// HandleExSpriteFontText
    /// </summary>
    /// <param name="targetedGameObject"></param>
    private void HandleExSpriteFontText(GameObject targetedGameObject)
    {
        exSpriteFont component = targetedGameObject.GetComponent<exSpriteFont>();

        if (component == null)
        {
            return;
        }
        string foundText = component.text;
        AddExtraData("Text", foundText);

        var isActive = component.isActiveAndEnabled;
        AddExtraData("TextIsActive", isActive.ToString());
    }

    /// <summary>
    /// HandleTextMeshPro
    /// </summary>
    /// <param name="targetedGameObject"></param>
    private void HandleTextMeshPro(GameObject targetedGameObject)
    {
        TextMeshProUGUI component = targetedGameObject.GetComponent<TextMeshProUGUI>();

        if (component == null)
        {
            return;
        }

        string foundText = component.text;
        AddExtraData("Text", foundText);

        var isActive = component.isActiveAndEnabled;
        AddExtraData("TextIsActive", isActive.ToString());

        var alpha = component.color.a;
        AddExtraData("TextAlpha", alpha.ToString());
    }

    /// <summary>
    /// Adds an extra key to the data dictionary
    /// </summary>
    /// <param name="title"></param>
    /// <param name="value"></param>
    private void AddExtraData(string title, string value)
    {
        // A value this check rejects is not stored, so its key stays absent or keeps the value an
        // earlier handler wrote.
        if (title.IsNullOrEmpty() || value.IsNullOrEmpty())
        {
            return;
        }
        _extraData[title] = value;
    }
}
