/*
 * Detects an opponent who has left by sending an OPPONENT_LIVE_STATUS command to the play server
 * every 15 seconds. Start stops any running poll coroutine, sets Loop and starts a fresh one; Stop
 * only clears Loop, and the coroutine ends at its next check. An offline-opponent status notifies
 * the PvP singleton and keeps polling, while a closed room or any other status reports a player
 * disconnect and ends the loop.
 */
using System;
using System.Collections;
using UnityEngine;


namespace BraleZo.ReversiD.Services
{
	public class OpponentLiveStatus : ILiveStatus
	{
		const long interval = 150000000; //< 15.00秒毎に（相手が切断した事を検出する為に）問い合わせを発生させる。
		PvPPlayConnection PlayConnection;
		IEnumerator _beat;
		
		public OpponentLiveStatus(PvPPlayConnection playConnection)
		{
			PlayConnection = playConnection;
		}

		public bool Loop { get; private set; }
		
		public void Start()
		{
			UnityUtils.StopCoroutine(_beat);
			
			_beat = Beat();
			
			Loop = true;
			
			UnityUtils.StartCoroutine(_beat);
		}
		
		public void Stop()
		{
			Loop = false;
			
		}
		
		public void Reset()
		{
			
		}
		
		public void Discard()
		{
			Stop();
			PlayConnection = null;
		}
		
		IEnumerator Beat()
		{
			var next = DateTime.Now.Ticks + interval;

			while(Loop)
			{
				var current = DateTime.Now;
				if (current.Ticks < next)
				{
					yield return null;
					continue;
				}

				PlayConnection.Game
				(
					CommandType.OPPONENT_LIVE_STATUS,
					() => { },
					(string status) =>
					{
						if (status == PlayServerErrorCode.OPPONTN_OFFLINE)
							PvPs.PvP.Instance.OnDisconnectOpponent(null, null);
						else if (status == PlayServerErrorCode.CLOSED_ROOM)
						{
							PlayConnection.InvokeDisconnectPlayerCallBack("相手が離脱したためバトルを継続できませんでした。");
							Loop = false;
						}
						else
						{
							PlayConnection.InvokeDisconnectPlayerCallBack();
							Loop = false;
						}
					}
				);
				// The next deadline is measured from after the command is issued.
				next = DateTime.Now.Ticks + interval;
			}
		}
	}

	public static class PlayServerErrorCode
	{
		public static string OPPONTN_OFFLINE = "errors.play.offline.rival";
		public static string CLOSED_ROOM = "errors.play.closed.room";
	}
}
