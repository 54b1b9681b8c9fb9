namespace JaldeLia.TestingAutomation.Queries.Extended
{
    /// <summary>
    /// A request for a member value of a component, on a game object or on one of its children.
    /// </summary>
    public class ExtraDataRequest
    {
        public readonly string Title;
        public readonly string GameObjectPath;
        public readonly string ComponentTypeFullName;
        public readonly string Member;

        public ExtraDataRequest(string title, string gameObjectPath, string componentTypeFullName, string member)
        {
            Title = title;
            GameObjectPath = gameObjectPath;
            ComponentTypeFullName = componentTypeFullName;
            Member = member;
        }

        public ExtraDataRequest(string componentTypeFullName, string member)
            : this(member, null, componentTypeFullName, member)
        {
        }
    }
}
