namespace PirateKings.Framework.Filters
{
    public interface IFilterable
    {
        bool IncludedInFilter(string filter);
    }
}
