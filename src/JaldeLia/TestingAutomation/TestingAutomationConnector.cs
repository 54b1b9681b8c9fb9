using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using JaldeLia.TestingAutomation.Queries;
using Newtonsoft.Json;
using UnityEngine;

namespace JaldeLia.TestingAutomation
{
    /// <summary>
    /// Connects the test automation to the game: listens on this machine's loopback port for query requests
    /// (one JSON <see cref="QueryRequest"/> a line) and answers each with the JSON <see cref="QueryResponse"/>.
    /// </summary>
    public class TestingAutomationConnector : MonoBehaviour
    {
        private const int READ_TIMEOUT_MS = 5000;

        [SerializeField]
        private int _port = 7700;

        protected readonly QueryEngine _queryEngine = new QueryEngine();

        private TcpListener _listener;

        protected virtual void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            StartCoroutine(ServeRequests());
        }

        protected virtual void OnDestroy()
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        private IEnumerator ServeRequests()
        {
            while (true)
            {
                while (_listener.Pending())
                {
                    try
                    {
                        using (var client = _listener.AcceptTcpClient())
                        {
                            client.ReceiveTimeout = READ_TIMEOUT_MS;
                            var stream = client.GetStream();
                            var reader = new StreamReader(stream);
                            var writer = new StreamWriter(stream) { AutoFlush = true };
                            var request = JsonConvert.DeserializeObject<QueryRequest>(reader.ReadLine());
                            writer.WriteLine(JsonConvert.SerializeObject(_queryEngine.Query(request)));
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }

                yield return null;
            }
        }
    }
}
