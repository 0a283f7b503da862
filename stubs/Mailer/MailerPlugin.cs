// Stand-in for the Mailer native plug-in, which opens the device's mail app with a message filled in.
// There is no mail app here: the message is written to the log.
using UnityEngine;

public static class MailerPlugin
{
	public static void Open(string address, string subject, string body)
	{
		Debug.Log(string.Format("[Mailer] to: {0}\nsubject: {1}\n{2}", address, subject, body));
	}
}
