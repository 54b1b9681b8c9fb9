using UnityEngine;

namespace MideRel.FacebookConnector.Utils
{
    public class JellyFacebookSettings : ScriptableObject, IJellyFacebookSettings
    {
        [SerializeField]
        private Shader _facebookFriendsShader;

        public Shader FacebookFriendsShader { get { return _facebookFriendsShader; } }
    }
}
