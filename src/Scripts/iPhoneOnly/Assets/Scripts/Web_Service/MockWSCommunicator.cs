using PirateKings.Web_Service;

/// <summary>
/// A Web Service Communicator that instead of making a request to the server instead
/// returns the the file contents based on the JSON file stored within the application data folder.
/// </summary>
public class MockWSCommunicator : ICommunicationBus
{
	public MockWSCommunicator(string url)
	{
		Url = url;
	}

	public bool IsDone
	{
		get { return true; }
	}

	public string Text
	{
		get { return GetResponse(); }
	}

	public string Error
	{
		get { return string.Empty; }
	}

	public string Url { get; private set; }

	private string GetResponse()
	{
		return MockReponseHelper.GetMockResponse(Url);
	}
}
