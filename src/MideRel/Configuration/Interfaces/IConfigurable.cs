namespace MideRel.Configuration.Interfaces
{
    public interface IConfigurable
    {
    }
}
