/*
 * Stands in for an opponent who has left, so every sequence step finishes locally without any
 * network traffic. Send steps call their callback at once or after one frame. Accept steps report
 * a disconnect instead of delivering a message. On the opponent's turn it shows a fake thinking
 * timer of a few seconds and then marks the command as timed out so the turn passes.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.PvPs
{
	public class Opponent_Offline : PvPSequence
	{
		public override IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
		{
			if (callback != null) 
				callback();
			yield break;
		}
		
		public override IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent)
		{
			// No preparing message can arrive from a departed opponent, so only the disconnect
			// callback runs.
			if (callback_disconnectOpponent != null) callback_disconnectOpponent();
			yield break;
		}

		public override IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
		{
			if (callback != null) 
				callback();
			yield break;
		}
		
		public override IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent)
		{
			if (callback_disconnectOpponent != null) callback_disconnectOpponent();
			yield break;
		}
		
		protected override IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null)
		{
			yield return null;
			if (sccess != null)
				sccess();
		}

		protected override IEnumerator AcceptStartInput(PvPPlayConnection playServer)
		{
			// 待たなくていい。承諾は見えなくていい
			PlayerUI.Instance.HideWaitingOpponent();
			yield return null;
		}
		
		protected override IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_acceptPutPiece)
		{
			// 承諾も何も送らない
			
			
			yield return null;
			
			if (callback_acceptPutPiece != null)
				callback_acceptPutPiece();
		}

		protected override IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd)
		{
			// 待たない
			
			
			// ダミーの想像時間を表示する
			ThinkingDisplay.Instance.Show();
			// Random.value lies in 0 to 1, so the sum lies between 3.0 and 5.0, and truncation
			// gives 3 or 4 whole seconds (5 only at exactly 1).
			long thinkingSec = (long)(UnityEngine.Random.value * 2f + 3f);
			DateTime startTime = DateTime.Now;
			long startTicks = startTime.Ticks;
			int endTime = PvPConstants.TURN_TIME + 5;	// 20秒が経過した場合、相手は打たずにタイムアウトを通知するはず
			long diff = 0;
			// The loop runs while elapsed whole seconds are at most thinkingSec, so with
			// thinkingSec 3 it ends after about 4 seconds.
			while (diff <= thinkingSec)
			{
				diff = DateTime.Now.Ticks - startTicks;
				
				// 想像時間 経過度を %で出す
				ThinkingDisplay.Instance.Value = 1.0f - (diff / 10000f / (endTime * 1000f));
				
				// There are 10,000,000 ticks per second, so this converts to whole seconds for the
				// loop test.
				diff = diff / 10000000;
				yield return null;
			}
			// 想像時間を表示するの隠す
			ThinkingDisplay.Instance.Reset();

			// ちゃんとタイムアウトもする。
			placeCmd.IsTimeout = true;
		}

		// 寝てたり、画面開いてなかったりしたのでタイムアウトへ
		protected override IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout, Action callback_acceptTimeout)
		{
			// The one-frame delay keeps the step asynchronous, as it is in the online version.
			yield return null;

			if (timeout != null) timeout();
			if (callback_acceptTimeout != null) callback_acceptTimeout();
		}
	}
}
