/*
 * Collects referral parameters for web builds and hands them to a caller-supplied callback.
 * ParseHttpParams clears the last result, stores the callback and starts the request under this
 * object's name. The answer arrives as a string in GetHttpGetParamsCallback, which parses it and
 * always calls the stored callback from its finally block, passing either a dictionary or null.
 */
using System.Collections.Generic;
using UnityEngine;
using MideRel;

namespace PirateKings.Managers.Analytics
{
	public class WebReferralManager: MonoBehaviour
	{
		private const string GET_REFERRAL_JS_FUNCTION_NAME = "GetReferral";
		private const string GET_REFERRAL_JS_CALLBACK_FUNCTION_NAME_S = "GetHttpGetParamsCallback";

		public System.Action<Dictionary<string, string>> _resultCallback;
		private Dictionary<string, string> _result;
		private string _gameObjectName;

		void Awake()
		{
			// The object name is captured in Awake so it can be passed as the target of the
			// callback.
			_gameObjectName = name;
		}

		public void ParseHttpParams(System.Action<Dictionary<string, string>> resultCallback)
		{
			_result = null;
			_resultCallback = resultCallback;
			GetHttpParamsInternal(_gameObjectName);
		}

		private void GetHttpParamsInternal(string callbackGameObjectName)
		{
		}

		void GetHttpGetParamsCallback(string referrals)
		{
			MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() referrals=" + referrals, "Main");
			try
			{
				if (!string.IsNullOrEmpty(referrals))
				{
					// Only the first two dot-separated parts are used: "fb.summer.x" gives adnet
					// fb and adref summer, while a string without a dot leaves the result null.
					var parameters = referrals.Split('.');
					if (parameters.Length > 1)
					{
						var res = new Dictionary<string, string>();
						res.Add("adnet", parameters[0]);
						res.Add("adref", parameters[1]);
						_result = res;
					}
				}
			}
			catch
			{
				_result = null;
			}
			finally
			{
				MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() finally section", "Main");
				if (_resultCallback != null)
				{
					MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() _resultCallback called", "Main");
					_resultCallback(_result);
				}
				else
				{
					MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() _resultCallback NOT called", "Main");
				}
			}
		}
	}
}
