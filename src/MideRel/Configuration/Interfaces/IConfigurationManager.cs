namespace MideRel.Configuration.Interfaces
{
    public interface IConfigurationManager
    {
        T GetConfiguration<T>() where T : IConfigurable, new();
    }
}
