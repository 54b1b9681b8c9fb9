// Stand-in for the SendGrid e-mail client: logs the mail it is asked to send.
using UnityEngine;

public class SendGridClient
{
	private static SendGridClient _instance;

	public static SendGridClient Instance => _instance ?? (_instance = new SendGridClient());

	public void SendEmail(string subject, string body)
	{
		Debug.Log("[SendGrid stand-in] mail \"" + subject + "\" (" + (body == null ? 0 : body.Length) + " characters)");
	}
}
