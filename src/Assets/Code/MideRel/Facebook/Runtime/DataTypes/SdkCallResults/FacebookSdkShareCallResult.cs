using System;
using Facebook.Unity;
using UnityEngine;

namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public class FacebookSdkShareCallResult : FacebookSdkResult
    {
        private readonly IShareResult _result;
        public FacebookSdkShareCallResult(IShareResult result) : base(result) {
            _result = result;
        }

        public IShareResult ShareResult { get { return _result; } }

        public string PostId { get { return IsValid ? _result.PostId : String.Empty; } }

        public override bool IsValid { get { return _result != null && string.IsNullOrEmpty(_result.Error); } }
    }
}
