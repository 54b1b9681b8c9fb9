using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PirateKings.Framework.Services;
using PirateKings.Web_Service;
using UnityEngine;

namespace Assets.Scripts.Web_Service
{
    /// <summary>
    /// A base class that provides the basic functionality for making web service calls, one at a time.
    /// Derived classes decide whether a response is processed and how a failed call is retried.
    /// </summary>
    public abstract class ServerCommunicator : IDisposable
    {
        private readonly string _serverBaseAddress;

        protected bool _isCalling;
        protected int MaxTimeoutRetries;
        protected float RetryMinDelay;
        protected float RequestTimeout;
        protected float _nextRetryMinTime;
        protected object _currentCommand;

        private int _customTimeout;

        protected class WebCommand<T> where T : BaseServerResponse
        {
            public readonly string FunctionName;
            public readonly string[] Parameters;
            public readonly byte[] PostData;
            public readonly List<Action<T>> Callbacks;

            public WebCommand(string functionName, byte[] postData, string[] parameters, List<Action<T>> callbacks)
            {
                FunctionName = functionName;
                PostData = postData;
                Parameters = parameters;
                Callbacks = callbacks;
            }
        }

        protected ServerCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
        {
            MaxTimeoutRetries = maxTimeoutRetries;
            _serverBaseAddress = serverBaseAddress;
            RetryMinDelay = retryMinDelay;
            RequestTimeout = requestTimeout;
        }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        public bool IsCallingWebService
        {
            get { return _isCalling; }
        }

        protected string CurrentFunctionName { get; private set; }

        public event Action OnTimeout;
        public event Action OnCompleteConnectionFailure;
        public event Action OnOutOfSync;

        public IEnumerator WebServiceCallWithDelay<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retryCount, float delayAmount, params string[] parameters)
            where T : BaseServerResponse, new()
        {
            if (delayAmount > 0)
            {
                yield return new WaitForSeconds(delayAmount);
            }
            yield return CoroutineService.StartCoroutine(WebServiceCall(functionName, postData, callbacks, retryCount, 0, parameters));
        }

        public IEnumerator WebServiceCall<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retryCount = 0, float timeoutDelay = 0, params string[] parameters)
            where T : BaseServerResponse, new()
        {
            while (IsCallingWebService)
            {
                yield return null;
            }
            _customTimeout = (int)timeoutDelay;
            _currentCommand = new WebCommand<T>(functionName, postData, parameters, callbacks);
            yield return CoroutineService.StartCoroutine(WebServiceCall<T>(retryCount));
        }

        protected IEnumerator WebServiceCall<T>(int retryCount)
            where T : BaseServerResponse, new()
        {
            var command = (WebCommand<T>)_currentCommand;
            if (retryCount >= MaxTimeoutRetries)
            {
                ConnectionFailure(command.Callbacks);
                yield break;
            }
            _isCalling = true;
            _nextRetryMinTime = Time.time + RetryMinDelay;
            CurrentFunctionName = command.FunctionName;

            ICommunicationBus communicator = CreateCommunicator(BuildURL(command.FunctionName, command.Parameters), command);
            Debugger.Log(string.Format("{1} Wait for WWW ({0})", communicator.Url, DateTime.Now.ToString("T")));

            float timeout = Time.time + (_customTimeout == 0 ? RequestTimeout : _customTimeout);
            _customTimeout = 0;
            while (!communicator.IsDone && string.IsNullOrEmpty(communicator.Error))
            {
                if (Time.time >= timeout)
                {
                    Debugger.Log(string.Format("{0} WWW timeout", DateTime.Now.ToString("T")));
                    EndWebServiceCall();
                    CoroutineService.StartCoroutine(RequestRetry<T>(retryCount + 1));
                    if (OnTimeout != null)
                    {
                        OnTimeout();
                    }
                    yield break;
                }
                yield return null;
            }

            if (!string.IsNullOrEmpty(communicator.Error))
            {
                Debugger.Log("WWW error - retrying: " + communicator.Error, Debugger.LogLevelType.Error);
                CoroutineService.StartCoroutine(RequestRetry<T>(retryCount + 1));
                yield break;
            }

            if (command.Callbacks != null && command.Callbacks.Count > 0)
            {
                T result = null;
                yield return CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<T>(GetResponseText(communicator), r => result = r));

                if (result == null)
                {
                    EndWebServiceCall();
                    CoroutineService.StartCoroutine(RequestRetry<T>(retryCount + 1));
                    if (OnTimeout != null)
                    {
                        OnTimeout();
                    }
                    yield break;
                }

                EndWebServiceCall();
                if (AttemptProcessResponse(result))
                {
                    foreach (Action<T> callback in command.Callbacks)
                    {
                        callback(result);
                    }
                }
                yield break;
            }
            EndWebServiceCall();
        }

        /// <summary>
        /// Determines whether to notify the callbacks of a response or to discard it.
        /// </summary>
        protected abstract bool AttemptProcessResponse(BaseServerResponse result);

        protected abstract IEnumerator RequestRetry<T>(int retryCount, bool takeDefaultRetryCount = true, int actualRetryCount = 1, bool doRetryDelayBefore = false)
            where T : BaseServerResponse, new();

        protected virtual ICommunicationBus CreateCommunicator<T>(string url, WebCommand<T> command)
            where T : BaseServerResponse, new()
        {
            return new WSCommunicator(url, command.PostData, RequestTimeout);
        }

        protected virtual string GetResponseText(ICommunicationBus communicator)
        {
            return communicator.Text;
        }

        protected void EndWebServiceCall()
        {
            _isCalling = false;
        }

        protected void ConnectionFailure<T>(List<Action<T>> callbacks)
            where T : BaseServerResponse, new()
        {
            EndWebServiceCall();
            _currentCommand = null;
            if (OnCompleteConnectionFailure != null)
            {
                OnCompleteConnectionFailure();
            }

            if (callbacks != null)
            {
                var result = new T();
                result.IsConnectionFailure = true;

                foreach (Action<T> callback in callbacks)
                {
                    callback(result);
                }
            }
        }

        /// <summary>
        /// Builds a url: [ServerBaseAddress]/[FunctionName]/[parameters]/?[timestamp]
        /// </summary>
        protected string BuildURL(string functionName, params string[] parameters)
        {
            var urlBuilder = new StringBuilder(string.Format("{0}/{1}", _serverBaseAddress, functionName));

            if (parameters != null && parameters.Length > 0)
            {
                foreach (string param in parameters)
                {
                    urlBuilder.AppendFormat("/{0}", param);
                }
            }
            else
            {
                urlBuilder.Append("/");
            }

            urlBuilder.AppendFormat("?{0}", DateTime.Now.ToOADate());
            return new Uri(urlBuilder.ToString()).AbsoluteUri;
        }

        public void Dispose()
        {
            OnTimeout = null;
            OnCompleteConnectionFailure = null;
            OnOutOfSync = null;
            _currentCommand = null;
            _isCalling = false;
        }
    }
}
