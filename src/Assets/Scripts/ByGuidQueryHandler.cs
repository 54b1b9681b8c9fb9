using JaldeLia.TestingAutomation.Queries.Extended;
/// <summary>
/// Base class for ByGUID queries
/// </summary>
public abstract class ByGuidQueryHandler
{
    public abstract string Name { get; }

    protected ByGuidQueryHandler() { }

    /// <summary>
    /// ByGuidQuery returns one result per matching object, and an empty array when none match.
    /// </summary>
    public abstract ExtendedQueryResult[] GetResultsForMultipleObjectsByGuid(string guid);
}
