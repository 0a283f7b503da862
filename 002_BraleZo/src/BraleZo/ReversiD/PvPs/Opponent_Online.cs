/*
 * Runs each PvP step over the play connection while the opponent is connected. Sending steps go
 * through SyncGameState. It sends a command, waits for the acknowledgement, pauses 30 frames, then
 * asks the server for its state, and repeats all of this until the state equals the expected next
 * status. Receiving steps subscribe once to a command and wait until it arrives or until the
 * shared _state is no longer Opponent_Online, then unsubscribe. A rival-offline error switches the
 * shared state to Opponent_Offline, which ends every such wait.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Services;
using SimpleJSON;

namespace BraleZo.ReversiD.PvPs
{
	public class Opponent_Online : PvPSequence
	{
		///<summary>
		///正しい状態を受け取ったときだけcallback、それ以外のときはやり直す
		///ゲームシーケンスに必要な処理
		///</summary>
		IEnumerator SyncGameState(
			string log,
			string log_online,
			string log_offline,
			PvPPlayConnection playServer,
			CommandType sendCmd,
			JSONClass message,
			GameStatus nextStatus,
			Action success)
		{
			// LetMeStartInput passes null, so Game always receives at least an empty JSON object.
			if (message == null) message = new JSONClass();
			// Each pass is one send-and-verify attempt; every failure path continues to a new
			// attempt, and only the break after a matching status leaves the loop.
			while (true)// 一連の処理が失敗したらリトライ処理
			{
				#region ①状態を伝えてオッケーもらう
				
				bool waiting = true;
				bool isError = false;
				// The rival-offline error switches the state to Opponent_Offline rather than
				// flagging a retry; any other error sets isError. Both paths release the wait.
				playServer.Game(
					sendCmd,
					message,
					delegate() { waiting = false; },
					delegate(string error) { if (error == "errors.play.offline.rival") DisconnectOpponent(playServer); else isError = true; waiting = false; }
					);
				// Waiting also stops when another routine changes _state, for example through
				// DisconnectOpponent.
				while (waiting && _state is Opponent_Online)
				{
					yield return null;
				}
				
				// Once the opponent is gone, the local status is forced to nextStatus so that the
				// comparison below succeeds and the step completes without the rival.
				if (_state is Opponent_Offline)
				{
					playServer.SetGameStatus(nextStatus);
				}
				
				if (isError)
				{
					continue;
				}
				#endregion
				
				#region ②その後の状態を受け取って合わせる
				// The pause gives the rival time to act before the state is queried, about half a
				// second at 60 fps.
				const int sleep_frame = 30;
				for (int frm = 0; frm < sleep_frame; ++frm)
					yield return null;
				
				waiting = true;
				isError = false;
				GetStatus(playServer, delegate() { waiting = false; }, delegate(string error) { if (error == "errors.play.offline.rival") DisconnectOpponent(playServer); else isError = true; waiting = false; });
				while (waiting && _state is Opponent_Online)
				{
					yield return null;
				}
				
				// This is forced again because GetStatus may have overwritten the local status
				// with the server's value.
				if (_state is Opponent_Offline)
				{
					playServer.SetGameStatus(nextStatus);
				}

				if (isError)
				{
					continue;
				}
				
				// If the server still reports an earlier state, for example because the rival has
				// not handled PREPARING yet, the whole send is repeated.
				if (playServer.GameStatus != nextStatus)
				{
					continue;
				}
				
				#endregion
				
				if (success != null)
					success();
				break;
			}
		}
		
		/// <summary>
		/// Reads the "state" field and maps it to GameStatus by member name; if the name is not a
		/// member, neither callback is called from here.
		/// </summary>
		void GetStatus(PvPPlayConnection playServer, Action success, Action<string> error)
		{
			playServer.PingPong(CommandType.GET_STATE, CommandType.RETURN_STATE,
				(json) =>
				{
					string statusString = json["state"].Value;
					if (Enum.IsDefined(typeof(GameStatus), statusString))
					{
						GameStatus status = (GameStatus)Enum.Parse(typeof(GameStatus), statusString);
						playServer.SetGameStatus(status);
						if (success != null)
							success();
					}
				}
				, error, null);
		}
		
		public override IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
		{
			// The previous tracked routine is cancelled first, and the new one is stored so that
			// StopProcess or Destroy can stop it.
			StopProcess();
			_processing = SyncGameState(
				"[PvP] バトル情報をゲストに送信", 
				"[PvP] ゲストがバトル情報を受け取った\x0010", 
				"[PvP] ゲストが離脱したのでAIに切り替えて続行\x0010", 
				playServer,
				CommandType.PREPARING,
				message,
				GameStatus.STARTING,
				callback);

			return _processing;
		}
		
		public override IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
		{
			StopProcess();
			_processing = SyncGameState(
				"[PvP] pvpbattle/start.OUT情報をゲストに送信", 
				"[PvP] ゲストがpvpbattle/start.OUT情報を受け取った\x0010", 
				"[PvP] ゲストが離脱したのでAIに切り替えて続行\x0010",
				playServer,
				CommandType.STARTING,
				message,
				GameStatus.TURN_START_SYNCING,
				callback);

			return _processing;
		}
		
		public override IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent)
		{
			StopProcess();
			_processing = _AcceptInitiativeMessage(playServer, callback, callback_disconnectOpponent);
			return _processing;
		}

		IEnumerator _AcceptInitiativeMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent)
		{
			bool waiting = true;
			playServer.ListenOneShoot(CommandType.PREPARING, delegate(JSONNode message)
			{
				JSONNode initiative = message["initiative"];
				JSONNode deck_host = message["deck_host"];
				JSONNode deck_guest = message["deck_guest"];
				JSONNode stageAssetID = message["stageAssetID"];
				JSONNode boardId = message["boardId"];

				// A missing initiative or deck throws inside the listener, while a missing stage
				// or board ends the wait without setting the status or calling the callback.
				if(initiative == null) throw new System.Exception("initiative is null.");
				if(deck_host == null) throw new System.Exception("invalid deck_host value.");
				if(deck_guest == null) throw new System.Exception("invalid deck_guest value.");
				if(string.IsNullOrEmpty(initiative.Value)) throw new System.Exception("invalid initiative value.");
				if (string.IsNullOrEmpty(stageAssetID))
				{
					waiting = false;
					return;
				}
				if (string.IsNullOrEmpty(boardId))
				{
					waiting = false;
					return;
				}

				// The status is set before the callback, so code run by the callback already sees
				// STARTING.
				playServer.SetGameStatus(GameStatus.STARTING);
				callback(new PvPInfoMessage{
					_initiativeOwner = initiative.Value
					, _deckHost = deck_host
					, _deckGuest = deck_guest
					, _stageAssetId = stageAssetID
					, _boardId = boardId
				});
				waiting = false;
			});
			while(waiting && _state is Opponent_Online)
			 	yield return null;
			
			// Unsubscribing runs on both the message path and the disconnect path, so a late
			// PREPARING message is not handled.
			playServer.UnSubscribe(CommandType.PREPARING);
			
			if(_state is Opponent_Offline)
			{
				// Losing the opponent before the battle starts destroys the connection with a
				// message, instead of continuing offline.
				playServer.Destroy("バトルが始まる前に\n相手が離脱しました。");
				if (callback_disconnectOpponent != null)
					callback_disconnectOpponent();
				yield break;
			}
		}

		public override IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent)
		{
			StopProcess();
			_processing = _AcceptStartingMessage(playServer, callback, callback_disconnectOpponent);
			return _processing;
		}

		IEnumerator _AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent)
		{
			bool waiting = true;
			playServer.ListenOneShoot(CommandType.STARTING, delegate(JSONNode message)
			{
				JSONNode battleNo = message["battleNo"];
				JSONNode stampNode = message["stampNode"];
				int hostContinuousWinCount = message["hostContinuousWinCount"].AsInt;
				int hostRanking = message["hostRanking"].AsInt;
				int guestContinuousWinCount = message["guestContinuousWinCount"].AsInt;
				int guestRanking = message["guestRanking"].AsInt;
				string bwOwnerTeam = message["bwOwnerTeam"].Value;
				string bwOpponentTeam = message["bwOpponentTeam"].Value;

				if(battleNo == null) throw new System.Exception("battleNo is null.");
				if(string.IsNullOrEmpty(battleNo.Value)) throw new System.Exception("invalid battleNo value.");

				playServer.SetGameStatus(GameStatus.TURN_START_SYNCING);
				callback(new PvPInfoMessage2{
					_battleNo = battleNo.Value
					, _hostContinuousWinCount = hostContinuousWinCount
					, _guestContinuousWinCount = guestContinuousWinCount
					, _hostRanking = hostRanking
					, _guestRanking = guestRanking
					, _stampNode = stampNode
					, _bwOwnerTeam = bwOwnerTeam
					, _bwOpponentTeam = bwOpponentTeam
				});

				waiting = false;
			});
			while(waiting && _state is Opponent_Online)
			yield return null;
			
			playServer.UnSubscribe(CommandType.STARTING);
			
			// At this stage the connection is kept, and only the disconnect callback runs.
			if(_state is Opponent_Offline)
			{
				callback_disconnectOpponent();
				yield break;
			}
		}

		/// <summary>
		/// 自分が倒すターンになったときにオンラインの相手はなるべく動き停める
		/// </summary>
		protected override IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null)
		{
			// The routine is returned without being stored in _processing, because Game_TurnOwner
			// already tracks the chain that wraps it.
			return SyncGameState(
				"[PvP] 相手に入力受付開始の許可を求める", 
				"[PvP] 入力受付開始が承諾された", 
				"[PvP] 相手が離脱したのでAIに切り替えて続行", 
				playServer,
				CommandType.TURN_START_SYNC,
				null,
				GameStatus.PUT_PIECE,
				sccess);
		}

		protected override IEnumerator AcceptStartInput(PvPPlayConnection playServer)
		{
			bool waiting = true;
			playServer.ListenOneShoot(CommandType.TURN_START_SYNC, delegate(JSONNode json)
			{
				// Receiving the sync moves the local status to PUT_PIECE, which is the value the
				// sender's SyncGameState waits for.
				playServer.SetGameStatus(GameStatus.PUT_PIECE);
				waiting = false;
			});
			while(waiting && _state is Opponent_Online)
				yield return null;
			playServer.UnSubscribe(CommandType.TURN_START_SYNC);
			
			PlayerUI.Instance.HideWaitingOpponent();
		}
		
		protected override IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_acceptPutPiece)
		{
			return SyncGameState(
				"[PvP] 相手に駒配置を通知する", 
				"[PvP] 駒配置が受諾された", 
				"[PvP] 相手の応答がないので承諾なしに駒配置", 
				playServer,
				CommandType.PLACED_PIECE,
				cmd.PlaceInfo,
				GameStatus.PRESENTATION,
				callback_acceptPutPiece);
		}

		protected override IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd)
		{
			// A placement and the rival's own timeout are both listened for, and whichever arrives
			// first ends the wait.
			bool IsReceivedPlace = false;
			bool IsOpponentTimeout = false;

			Action opLocation = null;
			playServer.ListenOneShoot(CommandType.PLACED_PIECE, delegate(JSONNode json)
			{
				// The placement is deferred until after the wait and the unsubscribes, so Place
				// runs only once the listening has ended.
				opLocation = delegate()
				{
					placeCmd.Place(
						json["col"].AsInt, 
						json["row"].AsInt,
						json["pieceID"].Value);
				};
				IsReceivedPlace = true;
			});
			playServer.ListenOneShoot(CommandType.I_TIME_OUT, delegate(JSONNode json)
			{
				opLocation = delegate()
				{
					// A timeout message may still carry a placement, which is applied only when
					// pieceID is present.
					if (json["pieceID"] != null)
					{
						placeCmd.Place(
							json["col"].AsInt,
							json["row"].AsInt,
							json["pieceID"].Value);
					}
				};

				IsOpponentTimeout = true;
			});
			
			// 相手の想像時間を表示する
			ThinkingDisplay.Instance.Show();
			DateTime startTime = DateTime.Now;
			long startTicks = startTime.Ticks;
			int endTime = PvPConstants.TURN_TIME + 5;	// 20秒が経過した場合、相手は打たずにタイムアウトを通知するはず
			long diff = 0;
			// There is no local deadline here; the bar falls from 1 to 0 over 25 seconds, but the
			// loop ends only on a message or a state change.
			while (!IsReceivedPlace && !IsOpponentTimeout && _state is Opponent_Online)
			{
				diff = DateTime.Now.Ticks - startTicks;

				// 想像時間 経過度を %で出す
				ThinkingDisplay.Instance.Value = 1.0f - (diff / 10000f / (endTime * 1000f));

				diff = diff / 10000000;
				yield return null;
			}
			// 相手の想像時間を表示するの隠す
			ThinkingDisplay.Instance.Reset();
			
			playServer.UnSubscribe(CommandType.PLACED_PIECE);
			playServer.UnSubscribe(CommandType.I_TIME_OUT);
			
			
			if (opLocation != null)
				opLocation();
			
			if(IsReceivedPlace)
			{
				// OK
			}
			else
			if(IsOpponentTimeout)
			{
				// 相手動かず
				placeCmd.IsTimeout = true;
				// A timeout that carries no placement is treated as the rival being gone, and the
				// state switches to offline.
				if(!placeCmd.HasCommand)
				{
					DisconnectOpponent(playServer);
				}
			}
			else
			if(_state is Opponent_Offline)
			{
				// 誰も知らない間に相手が離脱した状態
				placeCmd.IsTimeout = true;
			}
			
			// Every path ends in PRESENTATION so the shown placement can be played out.
			playServer.SetGameStatus(GameStatus.PRESENTATION);
		}

		protected override IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout, Action callback_acceptTimeout)
		{
			// The timeout delegate is called first to build the command, and its placement is sent
			// only if the command has one.
			IPlaceCommand cmd = timeout();

			return SyncGameState(
				"[PvP] タイムアウトを通知する", 
				"[PvP] タイムアウトが受諾された", 
				"[PvP] 相手の応答がないので承諾なしにタイムアウトの駒配置", 
				playServer,
				CommandType.I_TIME_OUT,
				(cmd == null || !cmd.HasCommand) ? null : cmd.PlaceInfo,
				GameStatus.PRESENTATION,
				callback_acceptTimeout);
		}
	}
}
