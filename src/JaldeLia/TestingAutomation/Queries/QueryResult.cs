using System.Collections.Generic;
namespace JaldeLia.TestingAutomation.Queries
{
    /// <summary>
    /// Query result for a game object
    /// </summary>
    public class QueryResult
    {
        /// <summary>
        /// The hierarchy path to the game object
        /// </summary>
        public string FullName;
        /// <summary>
        /// The name of the game object
        /// </summary>
        public string ShortName;
        /// <summary>
        /// True if the game object is visible, False otherwise.
        /// To make a game object visible, it must be enabled, its renndered needs to be enabled, and it needs to be within the camera's field of view
        /// </summary>
        public bool Visibile;
        /// <summary>
        /// The tag of the game object
        /// </summary>
        public string Tag;
        /// <summary>
        /// The game object's screen position. Only applicable in cases it has been rendered on the screen
        /// </summary>
        public int[] ScreenPosition;
        /// <summary>
        /// A dictionary of the requested read members. Key is the name of the member, value is the result.
        /// </summary>
        public Dictionary<string, string> Members;
        /// <summary>
        /// A string of all the logs from the game
        /// </summary>
        public string Logs;

        /// <summary>
        /// Only ShortName appears, so different objects with the same name print alike. For
        /// example, a ShortName of Button gives Result[Button], and a null ShortName gives
        /// Result[].
        /// </summary>
        public override string ToString()
        {
            return string.Format("Result[{0}]", ShortName);
        }
    }
}
