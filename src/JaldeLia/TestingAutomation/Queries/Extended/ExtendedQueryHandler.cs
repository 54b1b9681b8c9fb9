namespace JaldeLia.TestingAutomation.Queries.Extended
{
    /// <summary>
    /// Base class for extended queries.
    /// </summary>
    public abstract class ExtendedQueryHandler
    {
        public abstract string Name { get; }

        protected ExtendedQueryHandler() { }

        /// <summary>
        /// This takes no arguments, so any filtering has to live in the subclass itself.
        /// </summary>
        public abstract ExtendedQueryResult[] GetResults();
    }
}
