using UnityEngine;

namespace JaldeLia.TestingAutomation.Queries.Extended
{
    /// <summary>
    /// Marks a game object with a GUID that automated tests query it by.
    /// </summary>
    public class AutomationTestObject : MonoBehaviour
    {
        public string ID;
    }
}
