namespace JaldeLia.TestingAutomation.Queries
{
    /// <summary>
    /// A response to a query request
    /// </summary>
    public class QueryResponse
    {
        /// <summary>
        /// The results of the query, each QueryResult is a game object
        /// </summary>
        public QueryResult[] Results;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="results"></param>
        public QueryResponse(QueryResult[] results)
        {
            // The array is kept by reference, and a null argument leaves Results null.
            Results = results;
        }
    }
}
