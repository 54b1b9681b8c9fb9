using PirateKings.Web_Service;
using UnityEngine;

/// <summary>
/// A Web Service Communicator that posts the request to the server over HTTP.
/// </summary>
public class WSCommunicator : ICommunicationBus
{
    private readonly WWW _www;

    public WSCommunicator(string url, byte[] postData, float timeout)
    {
        _www = new WWW(url, postData);
    }

    public bool IsDone
    {
        get { return _www.isDone; }
    }

    public string Text
    {
        get { return _www.text; }
    }

    public string Error
    {
        get { return _www.error; }
    }

    public string Url
    {
        get { return _www.url; }
    }
}
