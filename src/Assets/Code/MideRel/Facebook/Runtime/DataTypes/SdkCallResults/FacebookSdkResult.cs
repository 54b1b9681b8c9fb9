using System;
using Facebook.Unity;

namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public abstract class FacebookSdkResult
    {
        public const string EMPTY_RESPONSE_ERROR_STRING = "Response is empty";
        private IResult _result;
        public abstract bool IsValid { get; }

        protected FacebookSdkResult(IResult result)
        {
            _result = result;
        }

        protected virtual string GetErrorMessage()
        {
            if (IsValid)
                return String.Empty;
            return _result == null ? EMPTY_RESPONSE_ERROR_STRING : Error;
        }

        public string ErrorMessage { get { return GetErrorMessage(); } }

        public string Error { get { return _result == null ? String.Empty : _result.Error; } }

        public string RawResult { get { return _result == null ? String.Empty : _result.RawResult; } }

        public virtual bool Canceled { get { return _result == null || _result.Cancelled; } }
    }
}
