using MideRel.Configuration.Interfaces;

namespace MideRel.FacebookAdvanced.Configuration
{
    public class FacebookConfiguration : IConfigurable
    {
    }
}
