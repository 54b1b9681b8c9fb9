using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public class FacebookSdkAppRequestResult : FacebookSdkResult
    {
        private readonly IAppRequestResult _result;

        public FacebookSdkAppRequestResult(IAppRequestResult result) : base(result)
        {
            _result = result;
        }

        public override bool IsValid { get { return _result != null && string.IsNullOrEmpty(_result.Error) && !_result.Cancelled; } }
    }
}
