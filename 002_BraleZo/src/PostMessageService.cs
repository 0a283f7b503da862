/// <summary>
/// Forwards a post to PostMessageSNS by SNSType with an empty completion callback; only Facebook
/// gets the title and app id, and other types do nothing.
/// </summary>
public static class PostMessageService
{
	public static void Post(SNSType type, string title, string message, string url, string facebookAppId)
	{
		switch(type)
		{
			case SNSType.LINE:
				PostMessageSNS.PostMessage2LINE(message, url, () => { });
				break;
			case SNSType.TWITTER:
				PostMessageSNS.PostMessage2Twitter(message, url, () => { });
				break;
			case SNSType.FACEBOOK:	
				PostMessageSNS.PostMessage2Facebook(title, message, url, facebookAppId, () => { });
				break;
		}
	}
}
