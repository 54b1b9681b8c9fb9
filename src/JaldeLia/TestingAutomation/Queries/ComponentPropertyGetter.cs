using System.Reflection;
using UnityEngine;

namespace JaldeLia.TestingAutomation.Queries
{
    /// <summary>
    /// Reads a field or a property of a game object's component, public or not, by names.
    /// </summary>
    public class ComponentPropertyGetter
    {
        private const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public object GetComponentMemberValue(GameObject gameObject, string componentName, string memberName)
        {
            if (gameObject == null || string.IsNullOrEmpty(componentName))
            {
                return null;
            }

            foreach (var component in gameObject.GetComponents<Component>())
            {
                var type = component.GetType();
                if (type.Name != componentName && type.FullName != componentName)
                {
                    continue;
                }

                for (; type != null; type = type.BaseType)
                {
                    var field = type.GetField(memberName, BINDING_FLAGS);
                    if (field != null)
                    {
                        return field.GetValue(component);
                    }

                    var property = type.GetProperty(memberName, BINDING_FLAGS);
                    if (property != null)
                    {
                        return property.GetValue(component, null);
                    }
                }

                return null;
            }

            return null;
        }
    }
}
