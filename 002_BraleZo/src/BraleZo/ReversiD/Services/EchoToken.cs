/*
 * Tracks pending echo tokens in one static list. Register adds a token and starts a coroutine that
 * polls it each frame. If GotReply marks the token replied, the coroutine calls callback; if more
 * than 5 seconds of summed deltaTime pass, it calls timeout. Either way the token is removed
 * first, so its string can then be registered again.
 */
using UniLinq;
using System;
using System.Collections;
using BraleZo.ReversiD.Services;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Services
{
	internal class EchoToken
	{
		internal bool Replied;

		internal EchoToken(string token)
		{
			Token = token;
			Replied = false;
		}
		
		private static List<EchoToken> tokens = new List<EchoToken>();
		
		static EchoToken GetToken(string token)
		{
			return tokens.FirstOrDefault((et) => et.Token == token);
		}
		
		internal static bool HasToken(string token)
		{
			return GetToken(token) != null;
		}

		internal static void Register(string token, Action callback, Action timeout)
		{
			if (HasToken(token))
				throw new Exception("tried to register duplicate token.: " + token);
			
			tokens.Add(new EchoToken(token));
			UnityUtils.StartCoroutine(WaitReply(token, callback, timeout));
		}
		
		/// <summary>
		/// An unknown or already finished token is ignored.
		/// </summary>
		internal static void GotReply(string token)
		{
			if (HasToken(token))
				GetToken(token).Replied = true;
		}
		
		private static IEnumerator WaitReply(string token, Action callback, Action timeout)
		{
			var time = 0f;
			
			while (true)
			{
				var t = GetToken(token);
				if (t == null) yield break;
				
				// The timeout is tested before Replied. A reply that lands in the frame where the
				// total passes 5 seconds, say 4.99 + 0.02, still ends in timeout.
				if ((time += UnityEngine.Time.deltaTime) > 5f)
				{
					tokens.Remove(t);
					timeout();
					yield break;
				}
				
				if(t.Replied)
				{
					tokens.Remove(t);
					callback();
					yield break;
				}
				
				yield return null;
			}
		}
		
		internal string Token {get; private set; }
	}
}
