namespace JaldeLia.TestingAutomation.Queries
{
    /// <summary>
    /// A query request object
    /// </summary>
    public class QueryRequest
    {
        /// <summary>
        /// Type of query, objects by name, tags, etc
        /// </summary>
        public QueryType QueryType;

        /// <summary>
        /// Query, the name of the tag for example or the game object full name
        /// </summary>
        public string QueryString;

        /// <summary>
        /// The name of the component that holds the values we want to read (member variables)
        /// </summary>
        public string MemberComponentName;

        /// <summary>
        /// The values we want to receive as response, only applicable when using MemberComponentName
        /// </summary>
        public string[] ReadMembers;

        /// <summary>
        /// The extra data we need in order to find a game object.
        /// </summary>
        /// <value>The extra data requests.</value>
        public string[][] ExtraDataRequests;
    }

    /// <summary>
    /// Members are numbered from zero in declaration order. Inserting or reordering members changes
    /// the value of every later member, so new kinds go at the end, after ByGuid, wherever values
    /// are stored or sent as numbers. Renaming ByShorName changes its string form from ToString and
    /// breaks parsing by name.
    /// </summary>
    public enum QueryType
    {
        /// <summary>
        /// Queries for a game object by its name
        /// </summary>
        ByShorName,
        /// <summary>
        /// Queries for a game object by its class type name
        /// </summary>
        ByType,
        /// <summary>
        /// Queries for a game object by its tag
        /// </summary>
        ByTag,
        /// <summary>
        /// Extended queries
        /// </summary>
        Extended,
        /// <summary>
        /// Extended queries based on type
        /// </summary>
        TargetedByType,
        /// <summary>
        /// Extended queries based on name
        /// </summary>
        TargetedByName,
        /// <summary>
        /// Queries the log from the game
        /// </summary>
        Logs,
        /// <summary>
        /// Queries for a game object by its Guid
        /// </summary>
        ByGuid,
    }
}
