using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PirateKings.Assets.UnityTestingAutomation.Queries;
using UnityEngine;
using JaldeLia.TestingAutomation.Queries.Extended;
// ReSharper disable CompareOfFloatsByEqualityOperator
// ReSharper disable SuggestVarOrType_SimpleTypes

namespace JaldeLia.TestingAutomation.Queries
{
    /// <summary>
    ///The main query engine, receive query requests and apply the corresponding logic to return the expect result. 
    /// </summary>
    public class QueryEngine
    {
        private AutomationLog _log = new AutomationLog();
        public readonly ComponentPropertyGetter _propertyGetter = new ComponentPropertyGetter();
        private readonly Dictionary<string, ExtendedQueryHandler> _extendedQueryHandlers =
                new Dictionary<string, ExtendedQueryHandler>();

        /// <summary>
        /// Registers an handler to retrieve additional information.
        /// </summary>
        /// <param name="handler">A new handler.</param>
        public void RegisterExtendedQueryHandler(ExtendedQueryHandler handler)
        {
            _extendedQueryHandlers[handler.Name] = handler;
        }

        /// <summary>
        /// Main entry point to retrieve data from.
        /// </summary>
        /// <param name="queryRequest">The query request.</param>
        /// <returns></returns>
        public QueryResponse Query(QueryRequest queryRequest)
        {
            GameObject[] gameObjectResults;
            QueryResult[] queryResults;

            switch (queryRequest.QueryType)
            {
                case QueryType.ByShorName:
                    gameObjectResults = QueryObjectsByName(queryRequest.QueryString);
                    queryResults = BuildQueryResults(gameObjectResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                case QueryType.ByType:
                    gameObjectResults = QueryObjectsByType(queryRequest.QueryString);
                    queryResults = BuildQueryResults(gameObjectResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                case QueryType.ByTag:
                    gameObjectResults = QueryObjectsByTag(queryRequest.QueryString);
                    queryResults = BuildQueryResults(gameObjectResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                case QueryType.Extended:
                    var extendedResults = QueryExtended(queryRequest.QueryString);
                    queryResults = BuildQueryResults(extendedResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                case QueryType.TargetedByType:
                    var targetedResults = QueryTargetedByType(queryRequest.QueryString, queryRequest.ExtraDataRequests);
                    queryResults = BuildQueryResults(targetedResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                case QueryType.TargetedByName:
                    var targetedByNameResults = QueryTargetedByName(queryRequest.QueryString, queryRequest.ExtraDataRequests);
                    queryResults = BuildQueryResults(targetedByNameResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                case QueryType.Logs:
                    queryResults = GetQueryLogResults();
                    break;
				case QueryType.ByGuid:
                    var QueryTargetedByGUIDResults = QueryTargetedGUID(queryRequest.QueryString);
                    queryResults = BuildQueryResults(QueryTargetedByGUIDResults, queryRequest.MemberComponentName, queryRequest.ReadMembers);
                    break;
                default:
                    queryResults = new QueryResult[0];
                    break;
            }

            return new QueryResponse(queryResults);
        }

        /// <summary>
        /// Builds the query results
        /// </summary>
        /// <param name="gameObjectResults">The game object results.</param>
        /// <param name="memberComponentName">Name of the member component.</param>
        /// <param name="readMembers">The members name to read.</param>
        /// <returns>The query results.</returns>
        private QueryResult[] BuildQueryResults(UnityEngine.GameObject[] gameObjectResults, string memberComponentName, string[] readMembers)
        {
            var queryResults = new QueryResult[gameObjectResults.Length];

            var screenRect = new Rect(0, 0, Screen.width, Screen.height);
            for (var i = 0; i < gameObjectResults.Length; i++)
            {
                var gameObjectResult = gameObjectResults[i];
                queryResults[i] = BuildQueryResult(gameObjectResult, memberComponentName, readMembers, screenRect);
            }

            return queryResults;
        }

        /// <summary>
        /// Builds the query results.
        /// </summary>
        /// <param name="extendedResults">The extended results.</param>
        /// <param name="memberComponentName">Name of the member component.</param>
        /// <param name="readMembers">The members name to read.</param>
        /// <returns></returns>
        private QueryResult[] BuildQueryResults(ExtendedQueryResult[] extendedResults, string memberComponentName, string[] readMembers)
        {
            var queryResults = new QueryResult[extendedResults.Length];

            var screenRect = new Rect(0, 0, Screen.width, Screen.height);
            for (var i = 0; i < extendedResults.Length; i++)
            {
                var gameObjectResult = extendedResults[i].GameObject;
                queryResults[i] = BuildQueryResult(gameObjectResult, memberComponentName, readMembers, screenRect);
                foreach (var data in extendedResults[i].AdditionalData)
                {
                    queryResults[i].Members[data.Key] = data.Value;
                }
            }

            return queryResults;
        }

        /// <summary>
        /// Builds a query result from a given game object.
        /// </summary>
        /// <param name="gameObject">The game object.</param>
        /// <param name="memberComponentName">Name of the member component.</param>
        /// <param name="readMembers">The members name to read.</param>
        /// <param name="screenRect">The screen rectangle.</param>
        /// <returns>A <see cref="QueryResult"/> object.</returns>
        private QueryResult BuildQueryResult(UnityEngine.GameObject gameObject,
                                            string memberComponentName,
                                            string[] readMembers,
                                            Rect screenRect)
        {
            var isVisible = CheckIfVisible(gameObject, screenRect);

            var fullName = gameObject.GetHierarchyString();

            var shortName = gameObject.name;

            var members = ReadMembers(readMembers, gameObject, memberComponentName);

            return new QueryResult() { ShortName = shortName,
                                       ScreenPosition = GetScreenPosition(gameObject),
                                       FullName = fullName,
                                       Tag = gameObject.tag,
                                       Visibile = isVisible,
                                       Members = members };
        }

        /// <summary>
        /// Checks if a game object is visible in the screen.
        /// </summary>
        /// <param name="gameObject">The game object.</param>
        /// <param name="screenRect">The screen rect.</param>
        /// <returns>TRUE if visible, FALSE otherwise.</returns>
        private bool CheckIfVisible(GameObject gameObject, Rect screenRect)
        {
            // Check if the game object is active.
            if (!gameObject.activeSelf)
            {
                return false;
            }

            // If the game object has a renderer (visual object), check if visible.
            else if (gameObject.GetComponent<Renderer>() != null)
            {
                return CheckIf3DObjectIsVisible(gameObject.GetComponent<Renderer>());
            }

            // If the game object has a rect transform component, check if visible.
            else if (gameObject.GetComponent<RectTransform>() != null)
            {
                return CheckIfUIElementIsVisible(gameObject.GetComponent<RectTransform>(), screenRect);
            }

            // If the game object has a quad object that represented a text component, check if visible.
            else if (gameObject.GetComponent<Transform>() != null)
            {
                return CheckIfElementIsVisible(gameObject.GetComponent<Transform>(), screenRect);
            }

            // Unknown/No reason to check visibility here.
            return false;
        }

        /// <summary>
        /// Check if a game object that represent a plane is visible.
        /// </summary>
        /// <param name="transform">The node transform.</param>
        /// <param name="screenRect">The screen rect.</param>
        /// <returns>TRUE if visible, FALSE otherwise.</returns>
        private bool CheckIfElementIsVisible(Transform transform, Rect screenRect)
        {
            var canvas = transform.GetComponentInParent<Canvas>();
            if (canvas == null)
            {
                return false;
            }

            var camera = canvas.worldCamera;
            var worldPosition = camera.WorldToScreenPoint(transform.position);

            return screenRect.Contains(worldPosition);
        }

        /// <summary>
        /// Check if a given object is visible in the camera.
        /// </summary>
        /// <param name="renderer">The renderer component of the object.</param>
        /// <returns>TRUE is the object is visible, FALSE otherwise</returns>
        private bool CheckIf3DObjectIsVisible(Renderer renderer)
        {
            return renderer.isVisible;
        }

        /// <summary>
        /// Check if a rect transform component is visible.
        /// </summary>
        /// <param name="rectTransform">The rect transform component.</param>
        /// <param name="screenRect">The screen rect.</param>
        /// <returns>TRUE is the object is visible, FALSE otherwise</returns>
        private bool CheckIfUIElementIsVisible(RectTransform rectTransform, Rect screenRect)
        {
            var worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);
            var canvas = rectTransform.GetComponentInParent<Canvas>();
            var camera = canvas.worldCamera;

            foreach (var corner in worldCorners)
            {
                var cornerPosition = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? corner : camera.WorldToScreenPoint(corner);
                if (screenRect.Contains(cornerPosition))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the screen position of a given game object
        /// </summary>
        /// <param name="gameObject">The object</param>
        /// <returns>An array of two integers: x,y</returns>
        private int[] GetScreenPosition(GameObject gameObject)
        {
            var screenPosition = ScreenPositioningUtil.FindScreenPosition(gameObject);
            if (screenPosition == null)
            {
                return null;
            }

            var x = (int)screenPosition.Value.x;
            var y = (int)screenPosition.Value.y;

            return new[] { x, y };
        }

        /// <summary>
        /// Reads the value of a given member (variable,property)
        /// </summary>
        /// <param name="memberNames">The member names to read</param>
        /// <param name="gameObject">The game object to read from</param>
        /// <param name="componentName">The component name (type) to inspect</param>
        /// <returns>The value of the member</returns>
        private Dictionary<string, string> ReadMembers(string[] memberNames, GameObject gameObject, string componentName)
        {
            if (memberNames == null)
            {
                return new Dictionary<string, string>();
            }

            var memberValues = new Dictionary<string, string>();
            foreach (var memberName in memberNames)
            {
                object rawValue = _propertyGetter.GetComponentMemberValue(gameObject, componentName, memberName);
                if (rawValue == null)
                {
                    continue;
                }

                if (rawValue.GetType() == typeof(UnityEngine.UI.Text))
                {
                    memberValues[memberName] = ((UnityEngine.UI.Text)rawValue).text;
                }
                else if (rawValue is ICollection)
                {
                    memberValues[memberName] = ReadCollectionParam(rawValue);
                }
                else
                {
                    memberValues[memberName] = rawValue.ToString();
                }
            }

            return memberValues;
        }

        /// <summary>
        /// Reads a collection value and returns a string list of the values
        /// </summary>
        /// <param name="param">The collection</param>
        /// <returns>string of all the collection values, comma separated</returns>
        private string ReadCollectionParam(object param)
        {
            string output = string.Empty;
            var collection = (ICollection)param;
            var index = 0;
            foreach (var item in collection)
            {
                output += item;
                if (++index < collection.Count)
                {
                    output += ",";
                }
            }

            return output;
        }

        /// <summary>
        /// Executes an extended query
        /// </summary>
        /// <param name="query">The query name</param>
        /// <returns>Extended query results</returns>
        private ExtendedQueryResult[] QueryExtended(string query)
        {
            if (!_extendedQueryHandlers.ContainsKey(query))
            {
                return new ExtendedQueryResult[0];
            }

            ExtendedQueryHandler queryHandler = _extendedQueryHandlers[query];
            return queryHandler.GetResults();
        }

        /// <summary>
        /// Queries objects by type
        /// </summary>
        /// <param name="type">Type class name</param>
        /// <param name="extraDataRequests">The extra data required for a specific game object request.</param>
        /// <returns></returns>
        private ExtendedQueryResult[] QueryTargetedByType(string type, string[][] extraDataRequests)
        {
            var query = new TargetedQuery();
            var requests = StringArrayToExtraDataRequest(extraDataRequests);
            var results = query.GetResultsForMultipleObjectsByType(type, requests);
            return results;
        }

        /// <summary>
        /// Queries objects by name
        /// </summary>
        /// <param name="name">short Game object name</param>
        /// <param name="extraDataRequests">The extra data required for a specific game object request</param>
        /// <returns>An array of <see cref="ExtendedQueryResult"/>. </returns>
        private ExtendedQueryResult[] QueryTargetedByName(string name, string[][] extraDataRequests)
        {
            var query = new TargetedQuery();
            var extraDataRequestsList = StringArrayToExtraDataRequest(extraDataRequests);
            return query.GetResultsForMultipleObjectsByName(name, extraDataRequestsList);
        }

        /// <summary>
        /// Queries objects by GUID.
        /// </summary>
        /// <param name="name">The GUID of the game objects</param>
        /// <returns>An array of <see cref="ExtendedQueryResult"/>. </returns>
        private ExtendedQueryResult[] QueryTargetedGUID(string name)
        {
            ExtendedQueryResult[] results;

            var querry = new ByGuidQuery();

            results = querry.GetResultsForMultipleObjectsByGuid(name);

            return results;
        }

        /// <summary>
        /// Converts a string list request into ExtraDataRequest
        /// </summary>
        /// <param name="extraDataRequests">The extra data requests as a string list.</param>
        /// <returns>A list of extra data requests.</returns>
        private List<ExtraDataRequest> StringArrayToExtraDataRequest(string[][] extraDataRequests)
        {
            var results = new List<ExtraDataRequest>();

            foreach (var request in extraDataRequests)
            {
                if (request.Length == 4)
                {
                    results.Add(new ExtraDataRequest(request[0], request[1], request[2], request[3]));
                }
                else if (request.Length == 2)
                {
                    results.Add(new ExtraDataRequest(request[0], request[1]));
                }
            }

            return results;
        }

        /// <summary>
        /// Queries objects by type
        /// </summary>
        /// <param name="type">Type class name</param>
        /// <returns></returns>
        private GameObject[] QueryObjectsByType(string type)
        {
            var typeClass = Type.GetType(type);
            if (typeClass == null)
            {
                Debug.LogError("Error when quering for objects of type: " + type + " type class could not be found");
                return new GameObject[0];
            }

            MonoBehaviour[] results;
            try
            {
                results = (MonoBehaviour[])GameObject.FindObjectsOfType(typeClass);

            }
            catch (Exception e)
            {
                results = null;
            }
            if (results == null)
            {
                Debug.LogError("Error when quering for objects of type: " + type + " null result array");
                return new GameObject[0];
            }

            var gameObjects = new GameObject[results.Length];

            for (int i = 0; i < gameObjects.Length; i++)
            {
                gameObjects[i] = results[i].gameObject;
            }

            return gameObjects;
        }

        /// <summary>
        /// Queries objects by tag
        /// </summary>
        /// <param name="tag">Tag string</param>
        /// <returns></returns>
        private GameObject[] QueryObjectsByTag(string tag)
        {
            return GameObject.FindGameObjectsWithTag(tag);
        }

        /// <summary>
        /// Queries objects by name
        /// </summary>
        /// <param name="name">Game object name</param>
        /// <returns></returns>
        private GameObject[] QueryObjectsByName(string name)
        {
            var found = GameObject.Find(name);
            return found == null ? new GameObject[0] : new[] { found };
        }

        /// <summary>
        /// Returns the result for a log query request
        /// </summary>
        /// <returns>A list of <see cref="QueryResult"/></returns>
        private QueryResult[] GetQueryLogResults()
        {
            var logs = _log.GetLogs();
            var result = new QueryResult()
            {
                Logs = logs
            };
            return new[] { result };
        }
    }
}
