/*
 * Base of the opponent sequence states. A static _state holds either Opponent_Online or
 * Opponent_Offline, and callers reach it through Instance, which creates the online state on first
 * use. Subclasses implement each protocol step. Game_TurnOwner and Game_Opponent chain those steps
 * with Routine2.Serial and keep the chain in _processing, so that a new call or Destroy stops the
 * previous one. DisconnectOpponent replaces the shared state, and the running online waits check
 * for that change to give up.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.PvPs
{
	public abstract class PvPSequence : IPvPSequence
	{
		/// <summary>
		/// ONLINE maps to Opponent_Online and BUSY maps to Opponent_Offline in ChangeState.
		/// </summary>
		public enum PvPOpponentState
		{
			ONLINE = 0,
			BUSY = 1,
		};

		/// <summary>
		/// Static, so a switch made by any instance is seen by routines still running on the old
		/// object through their _state checks.
		/// </summary>
		protected static IPvPSequence _state;
		
		///<summary>
		///start~end間の処理のロジック（Wait付きcoroutine）を持つ
		///</summary>
		protected IEnumerator _processing;

		public abstract IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);

		public abstract IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent);

		public abstract IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);

		public abstract IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent);

		protected abstract IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null);

		protected abstract IEnumerator AcceptStartInput(PvPPlayConnection playServer);

		protected abstract IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_acceptPutPiece);

		protected abstract IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd);

		protected abstract IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout, Action callback_acceptTimeout);
		
		public static IPvPSequence Instance
		{
			get
			{
				// First access, or access after Destroy, starts in the online state.
				if (_state == null)
				{
					ChangeState(PvPOpponentState.ONLINE);
				}
				return _state;
			}
		}

		public static void ChangeState(PvPOpponentState s)
		{
			switch (s)
			{
				case PvPOpponentState.ONLINE:
					{
						_state = new Opponent_Online();
						break;
					}
				case PvPOpponentState.BUSY:
					{
						_state = new Opponent_Offline();
						break;
					}
			}
		}
		
		public static void DisconnectOpponent(PvPPlayConnection playServer)
		{
			// A fresh Opponent_Offline replaces the state, and the old object's running waits end
			// because they test _state.
			ChangeState(PvPOpponentState.BUSY);
		}

		public virtual void Destroy()
		{
			// Clearing the shared state means the next Instance access builds a new online state.
			_state = null;
			StopProcess();
		}

		protected void StopProcess()
		{
			if (_processing != null)
			{
				// Routine2 chains are stopped with their own Stop, and any other iterator is
				// stopped through UnityUtils.StopCoroutine.
				Routine2 r = _processing as Routine2;
				if (r == null)
					UnityUtils.StopCoroutine(_processing);
				else
					r.Stop();
				_processing = null;
			}
		}

		#region 呼び出し用（StopProcess出来る版）

		/// <summary>
		/// 順番ありのバトル
		/// StopProcess出来る版
		/// </summary>
		public IEnumerator Game_TurnOwner(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_allowInput, Func<IPlaceCommand> timeout, Action callback_acceptPutPiece, Action callback_acceptTimeout)
		{
			StopProcess();
			// Lazy defers creating each step until the one before it finishes, so the HasCommand
			// choice in the third step sees the result of the countdown.
			_processing = Routine2.Serial
			(
				Routine2.Lazy( () => LetMeStartInput(playServer, callback_allowInput) ),
				// 打っていいというメッセージに対してしばらくカウントダウンしてみる
				Routine2.Lazy( () => { var r = new PvPCountDown(); return r.CountDown(cmd); } ),
				Routine2.Lazy( () => cmd.HasCommand ? LetMePutPiece(playServer, cmd, callback_acceptPutPiece) : TellTimeout(playServer, timeout, callback_acceptTimeout) ) // HasCommandが変わることを知らないのでここで判定
			);
			return _processing;
		}
		
		/// <summary>
		/// 順番の来ないバトル
		/// StopProcess出来る版
		/// </summary>
		public IEnumerator Game_Opponent(PvPPlayConnection playServer, IPlaceCommand cmd)
		{
			StopProcess();
			// The waiting UI is shown first, and AcceptStartInput hides it once the start sync
			// arrives or the opponent is gone.
			_processing = Routine2.Serial
			(
				Routine2.Func( () => PlayerUI.Instance.ShowWaitingOpponent() ),
				Routine2.Lazy( () => AcceptStartInput(playServer)),		// start_input通信が来るまで待つだけ
				Routine2.Lazy( () => AcceptPutPiece(playServer, cmd) )	// pput_piece通信が来るまで待つだけ
			);
			return _processing;
		}

		#endregion
	}
}
