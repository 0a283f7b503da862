/*
 * Keeps a play-server connection alive by sending one fixed ping message about every three seconds
 * from a coroutine that checks the clock each frame. Start sets the first deadline and launches
 * the coroutine only when none is running; Stop cancels it, and Reset restarts the timer from now.
 * Each successful send resets the failure count, so only four failures in a row end the beat.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;


namespace BraleZo.ReversiD.Services
{
	public class HeartBeat : ILiveStatus
	{
		const long interval = 30000000; //< 原則3.0秒毎にping発行。
		readonly JSONClass pingMessage;
		PvPPlayConnection playServer;
		long next;
		Routine2 beating;
		int failedCount;

		internal HeartBeat(PvPPlayConnection play)
		{
			playServer = play;
			
			pingMessage = new JSONClass();
			pingMessage["action"] = "ping";
		}

		public void Start()
		{
			if (beating != null) return;
			
			next = DateTime.Now.Ticks + interval;
			beating = Routine2.FromEnumerator(Beat());
			UnityUtils.StartCoroutine(beating);
		}

		public void Stop()
		{
			if (beating == null) return;

			beating.Stop();
			beating = null;
		}

		public void Reset()
		{
			Stop();
			Start();
		}
		
		public void Discard()
		{
			Stop();
			playServer = null;
		}

		IEnumerator Beat()
		{
			var alive = true;
			while (alive)
			{
				var current = DateTime.Now;
				if (current.Ticks < next)
				{
					yield return null;
					continue;
				}

				next = DateTime.Now.Ticks + interval;
				playServer.Send(pingMessage,
					() => { failedCount = 0; },
					e =>
					{
						++failedCount;
						// On the fourth consecutive failure the beat stops itself, reports a
						// player disconnect with no message and leaves the loop.
						if (failedCount >= 4) {
						  Stop();
						  playServer.InvokeDisconnectPlayerCallBack(null);
						  alive = false;
						}
					}
				);
			}
		}
	}
}
