using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public class FacebookSdkApiCallResult : FacebookSdkResult
    {
        private readonly IGraphResult _result;

        public FacebookSdkApiCallResult(IGraphResult result) : base(result)
        {
            _result = result;
        }

        public override bool IsValid { get { return _result != null && string.IsNullOrEmpty(_result.Error); } }
    }
}
