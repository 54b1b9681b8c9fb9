// Stand-in for the Facebook SDK: the enums of Facebook.Unity that the calls take.
namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public enum OGActionType
	{
		SEND,
		ASKFOR,
		TURN
	}
}
