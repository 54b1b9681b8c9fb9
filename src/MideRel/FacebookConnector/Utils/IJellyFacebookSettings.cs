using UnityEngine;

namespace MideRel.FacebookConnector.Utils
{
    public interface IJellyFacebookSettings
    {
        Shader FacebookFriendsShader { get; }
    }
}
