/*
 * Relays echo replies. SetContent wraps a token and its JSON content in EchoReplyEventArgs and
 * raises the static EchoReplyHandler event with a null sender. When nobody has subscribed, nothing
 * happens.
 */
using SimpleJSON;
using System;

namespace BraleZo.ReversiD.Services
{
	public static class OpponentEcho
	{
		public static event EventHandler<EchoReplyEventArgs> EchoReplyHandler;
		
		public static void BroadcastEchoReply(EchoReplyEventArgs e)
		{
			if(EchoReplyHandler != null)
				EchoReplyHandler(null, e);
		}
		
		internal static void SetContent(string token, JSONNode content)
		{
			BroadcastEchoReply(new EchoReplyEventArgs(token, content));
		}
	}
	
	public class EchoReplyEventArgs : EventArgs
	{
		internal EchoReplyEventArgs(string token, JSONNode content)
		{
			Token = token;
			Content = content;
		}
		public string Token { get; private set; }
		public JSONNode Content { get; private set; }
	}
}
