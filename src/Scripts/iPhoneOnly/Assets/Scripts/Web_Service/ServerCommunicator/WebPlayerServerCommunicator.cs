using PirateKings.Framework.Services;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A base class that provides the basic functionality for making web service calls.
/// Derived classes are responsible for processing the responses they get back and should
/// always call EndWebServiceCall.
/// </summary>
public class WebPlayerServerCommunicator
{
    protected bool _isCalling;
    private readonly string ServerBaseAddress;

    protected int MaxTimeoutRetries;
    protected float RetryMinDelay;
    protected float RequestTimeout;

    protected float _nextRetryMinTime;
    protected object _currentCommand;

    public bool SimulateFailure = false;
    public bool SimulateTimeout = false;

    private int _customTimeout;

    /// <summary>
    /// Keeps a request together so each retry rebuilds the same URL and post data.
    /// </summary>
    protected class WebCommand<T> where T : BaseServerResponse
    {
        public readonly string functionName;
        public readonly string[] parameters;
        public readonly byte[] postData;
        public readonly List<Action<T>> callbacks;

        public WebCommand(string functionName, byte[] postData, string[] parameters, List<Action<T>> callbacks)
        {
            this.functionName = functionName;
            this.postData = postData;
            this.parameters = parameters;
            this.callbacks = callbacks;
        }
    }

    public WebPlayerServerCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
    {
        MaxTimeoutRetries = maxTimeoutRetries;
        ServerBaseAddress = serverBaseAddress;
        RetryMinDelay = retryMinDelay;
        RequestTimeout = requestTimeout;
    }

    public bool IsCallingWebService { get { return _isCalling; } }
	
	[Inject]
	public ICoroutineService CoroutineService { get; set; }


    //events
    public event Action OnTimeout;
    public event Action OnCompleteConnectionFailure;
    public event Action OnOutOfSync;

    public virtual IEnumerator WebServiceCallWithDelay<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retryCount, float delayAmount, params string[] parameters)
        where T : BaseServerResponse, new()
    {
        // A zero or negative delay goes straight to queuing the call.
        if (delayAmount > 0)
        {
            yield return new WaitForSeconds(delayAmount);
        }
        yield return CoroutineService.StartCoroutine(WebServiceCall(functionName, postData, callbacks, retryCount, delayAmount, parameters));
    }

    public IEnumerator WebServiceCall<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retryCount, float timeoutDelay = 0, params string[] parameters)
        where T : BaseServerResponse, new()
    {
        // Calls are serialised; each waits a frame at a time until no request is in progress.
        while (IsCallingWebService)
        {
            yield return null;
        }
        _currentCommand = new WebCommand<T>(functionName, postData, parameters, callbacks);
        yield return CoroutineService.StartCoroutine(WebServiceCall<T>(retryCount));
    }
    public IEnumerator WebServiceCallWithCustomTimeout<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retryCount, int customTimeout, params string[] parameters)
        where T : BaseServerResponse, new()
    {
        while (IsCallingWebService)
        {
            yield return null;
        }
        _customTimeout = customTimeout;
        _currentCommand = new WebCommand<T>(functionName, postData, parameters, callbacks);
        yield return CoroutineService.StartCoroutine(WebServiceCall<T>(retryCount));
    }

    protected IEnumerator WebServiceCall<T>(int retryCount)
        where T : BaseServerResponse, new()
    {
        // Only one command is held at a time. Retries re-read it and cast it to the same T, so it
        // must not be replaced while this command's attempts continue.
        var command = (WebCommand<T>)_currentCommand;
        // With MaxTimeoutRetries of 3, only attempts with retryCount 0, 1 and 2 are sent; the
        // fourth reports failure instead.
        if (retryCount >= MaxTimeoutRetries)
        {
            ConnectionFailure(command.callbacks);
            yield break;
        }
        _isCalling = true;
        // This is stamped when the attempt starts, so a retry waits until RetryMinDelay after that
        // start. With a delay of 2, an error at 0.5s waits 1.5s more, but a timeout at 5s retries
        // at once.
        _nextRetryMinTime = Time.time + RetryMinDelay;

        string url = BuildURL(command.functionName, command.parameters);
        var www = new WSCommunicator(url, command.postData, 10f);
        
        Debugger.Log(string.Format("{1} Wait for WWW ({0})", www.Url, DateTime.Now.ToString("T")));
        // A custom timeout applies to one attempt only. It is cleared straight after use, so
        // retries fall back to RequestTimeout; zero means "use RequestTimeout".
        float timeout = Time.time + (_customTimeout == 0 ? RequestTimeout : _customTimeout);
        _customTimeout = 0;
        while (!www.IsDone && string.IsNullOrEmpty(www.Error))
        {
            if (Time.time >= timeout)
            {
				SimulateTimeout = false;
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

        // On error, _isCalling stays true through the retry, so queued calls keep waiting until
        // the whole command finishes or fails.
        if (!string.IsNullOrEmpty(www.Error)) //Retry only in case of error - no action taken in case of timeout 
        {
            Debugger.Log("WWW error - retrying: " + www.Error, Debugger.LogLevelType.Error); // message may have a lot of JS in it.
            CoroutineService.StartCoroutine(RequestRetry<T>(retryCount + 1));
            yield break;
        }

        Debugger.Log("WWW returned " + www.Url); // Unity editor usually runs out of memory if log is too big

        // Without callbacks the body is never parsed, and the call ends as soon as the response
        // arrives.
        if (command.callbacks != null && command.callbacks.Count > 0)
        {
            T result = null;
            yield return CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<T>(www.Text, r => result = r));

            // A response that fails to parse counts as a timeout. It raises OnTimeout and is
            // retried.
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
            else
            {
                if (AttemptProcessResponse(result))
                {
                    foreach (Action<T> callback in command.callbacks)
                    {
                        callback(result);
                    }
                }
            }
        }
        EndWebServiceCall();
    }

    /// <summary>
    /// Determines whether to notify the callbacks or not.  Default implementation returns
    /// a flag indicating whether the result indicates whether an error has
    /// occurred and whether or not a retry should be performed.
    /// If the result is too import to throw away the sub-class can override this function and
    /// invoke a retry or other operation based on what kind of error occurred.
    /// </summary>
    /// <returns>True if the result is valid, false if it should be discarded.</returns>
    /// <param name="result">Result.</param>
    protected bool AttemptProcessResponse(BaseServerResponse result)
    {
        return true;
    }

    protected IEnumerator RequestRetry<T>(int retryCount)
        where T : BaseServerResponse, new()
    {
        if (retryCount >= MaxTimeoutRetries)
        {
			Debugger.Log("Simple retry: Complete retry failure.", Debugger.LogLevelType.Error);

			var webCommand = (WebCommand<T>)_currentCommand;
			ConnectionFailure(webCommand.callbacks);
			yield break;
        }
        while (Time.time < _nextRetryMinTime)
        {
            yield return null;
        }
        CoroutineService.StartCoroutine(WebServiceCall<T>(retryCount));
    }

    protected void EndWebServiceCall()
    {
        _isCalling = false;
    }
    /// <summary>
    /// The failure event fires before the callbacks. Each callback then gets a fresh T with
    /// IsConnectionFailure set instead of a server response.
    /// </summary>
    protected void ConnectionFailure<T>(List<Action<T>> callbacks)
        where T : BaseServerResponse, new()
    {
        _isCalling = false;
        EndWebServiceCall();
        if (OnCompleteConnectionFailure != null)
        {
            OnCompleteConnectionFailure();
        }
        // Clearing the command means a later RequestRetry for it must not run.
        _currentCommand = null;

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
    /// Builds a url starting from FunctionName
    /// </summary>
    protected string BuildURL(string FunctionName, params string[] parameters)
    {
        //URL format: [FunctionName]/<parameters>/?<timestamp>

        var urlBuilder = new StringBuilder(string.Format("{0}/{1}", ServerBaseAddress, FunctionName));

        if (parameters != null && parameters.Length > 0)
        {
            foreach (string param in parameters)
            {
                urlBuilder.AppendFormat("/{0}", param);
            }
        }
        else
        {
            // With no parameters the URL still gets a trailing slash, giving
            // "[base]/Login/?[stamp]".
            urlBuilder.Append("/");
        }

        // A timestamp query makes every URL distinct, even for repeated calls with the same
        // function and parameters.
        urlBuilder.AppendFormat("?{0}", DateTime.Now.ToOADate());

        // Uri throws UriFormatException if the built string is not a valid absolute URI.
        Uri theUri = new Uri(urlBuilder.ToString());

        //http://forum.unity3d.com/threads/91616-WWW-breaks-with-Chinese-characters-in-URL
        //This is a Unity bug for versions between 4.2 and 4.3.1
        //Seems to be fixed on 4.3.1, but leaving this comment in case we have problems
        return theUri.AbsoluteUri;
    }
}
