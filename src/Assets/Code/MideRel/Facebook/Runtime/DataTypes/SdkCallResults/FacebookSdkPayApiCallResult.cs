using Facebook.Unity;
using UnityEngine;

namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public class FacebookSdkPayApiCallResult : FacebookSdkResult
    {
        private readonly IPayResult _result;
        
        public FacebookSdkPayApiCallResult(IPayResult result) : base(result)
        {
            _result = result;
        }

        public IPayResult PayResult { get { return _result; } }

        public override bool IsValid { get { return _result != null; } }
    }
}
