/*
 * Prepares one player for a player-versus-player match over two connections: Live carries
 * invitations, and Play carries the room and game commands. A caller runs the coroutines in order.
 * The host starts with StartInviteAsHost, creates the room and waits for the guest's acceptance.
 * The guest authenticates to Live, receives the invitation, enters the room and confirms. Both
 * sides then exchange deck numbers and load decks, and InitPlay clears all match state whenever
 * the Play connection is rebuilt. Failures reach the two constructor callbacks, either directly or
 * through the PvPErrorHelper that drives retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD.Main.PvP {
	
	public class PvPReadyPlayer
	{
		/// <summary>
		/// Receives server API failures through OnAPIError; when it is null those errors are
		/// dropped.
		/// </summary>
		private Action<APIError> mAPIErrorCallback;
		/// <summary>
		/// Receives readiness failures as a status plus an optional display message through
		/// OnActionError; it is null-checked before each use.
		/// </summary>
		private Action<PvPReadyStatus,string> mActionErrorCallback;
		private PvPErrorHelper mErrorHelper;
		/// <summary>
		/// Set by the disconnect handler that SetWaitingDeckStates installs, polled by the
		/// deck-waiting coroutines, and cleared by InitPlay.
		/// </summary>
		private bool mDisconnectedInWaitingDeck;

		//
		// Constructor
		//
		public PvPReadyPlayer(Action<PvPReadyStatus,string> actionErrorCallback, Action<APIError> apiErrorCallback)
		{
			// The id is kept as a string but parsed back with ulong.Parse for connecting and for
			// the cross-invite comparison, so it must be numeric.
			this.UserId = UserManager.Instance.User.UserId.ToString();

			this.mActionErrorCallback = actionErrorCallback;
			this.mAPIErrorCallback = apiErrorCallback;
			this.mErrorHelper = new PvPErrorHelper(this);

			// connections
			this.InitLive("Live_UserId_" + this.UserId);
			// Connection names come from the user id, e.g. "Live_UserId_42" and "Play_UserId_42",
			// and LeaveLive and LeavePlay reuse them when rebuilding. InitPlay also resets every
			// match property here.
			this.InitPlay("Play_UserId_" + this.UserId);
		}


		//
		// Properties
		//
		/// <summary>Liveサーバーへの接続</summary>
		public PvPLiveConnection Live { get; private set; }
		/// <summary>Playサーバーへの接続</summary>
		public PvPPlayConnection Play { get; private set; }

		/// <summary>自分のユーザID(NPCの場合にも使われる)</summary>
		public string UserId { get; private set; }
		/// <summary>対戦相手のユーザID</summary>
		public string OpponentId { get; private set; }
		/// <summary>対戦相手がNPCであるか</summary>
		public bool IsOpponentNPC { get; private set; }
		/// <summary>Playサーバー接続用のRoomID</summary>
		/// <remarks>フレンド対戦の場合には Live/Play の共通で使用</remarks>
		public string RoomId { get; private set; }
		/// <summary>対戦盤面ID</summary>
		public string BoardId { get; private set; }
		/// <summary>対戦タイプ</summary>
		public PvPReadyType PvPType { get; private set; }

		/// <summary>Playサーバー</summary>
		public string PlayServer { get; private set; }
		/// <summary>対戦相手のデッキ№</summary>
		public string OpponentDeckNo { get; private set; }
		/// <summary>対戦相手のトライアルデッキID</summary>
		public string OpponentTrialDeckId { get; private set; }

		/// <summary>マッチング対戦相手のユーザ情報</summary>
		public ImmutablePvPBattleOpponentModel Opponent { get; private set; }
		/// <summary>
		/// Filled by RetrieveOpponentDeck, or by WaitOpponentDeckToNPC for NPC opponents.
		/// </summary>
		public CardDeckModel OpponentDeck { get; private set; } 
		/// <summary>
		/// Set through SetOwnDeck, then replaced by the server's copy in WaitOwnDeck unless it is a
		/// trial deck.
		/// </summary>
		public CardDeckModel OwnDeck { get; private set; } 


		/// <summary>Playサーバーへの接続を作成した側か</summary>
		/// <remarks>対戦における先攻/後攻の基準でもある</remarks>
		public bool IsHost { get; private set; }
		/// <summary>マッチングにおけるゲストが、対戦の確認に『了解』を送信するのを待機しているか</summary>
		public bool WaitingConfirmAcceptAsGuest { get; private set; }
		/// <summary>
		/// True while WaitAcceptInviteAsHost waits for the guest's ACCEPT_INVITE command.
		/// </summary>
		public bool WaitingAcceptInviteAsHost { get; private set; }


		/// <summary>対戦の準備処理を開始したことを表すフラグ</summary>
		public bool ReadyStarted { get; private set; }
		/// <summary>対戦の準備処理が正常終了したを表すフラグ</summary>
		public bool ReadyCompleted { get; private set; }
		/// <summary>Liveサーバーに認証したことを表すステータス</summary>
		public bool AuthedLive { get { return Live.AuthSucceed; } }
		/// <summary>Playサーバーに認証したことを表すステータス</summary>
		public bool AuthedPlay { get { return Play.AuthSucceed; } }

		//
		// Methods
		//
		public void Destroy()
		{
			// Both connections are replaced with fresh ones under the same names, so Live and Play
			// stay non-null after Destroy.
			mErrorHelper.Destroy();
			LeaveLive();
			LeavePlay();
		}


		public void LeaveLive()
		{
			// Leaving works by rebuilding: InitLive calls Leave on the current connection and
			// creates a new one with the same name.
			this.InitLive(this.Live.Name);
		}


		public void LeavePlay(bool alreadyClosed = false, bool force = false)
		{
			// Subscriptions are dropped in every case. Once ready has completed, the connection is
			// kept for the game unless force is set, and only its disconnect handler is cleared.
			this.Play.UnSubscribeAll();
			if (!force && this.ReadyCompleted) {
				this.Play.OnDisconnectPlayer = null;
				return;
			}

			// alreadyClosed stops InitPlay from sending Leave on a connection that has already
			// closed.
			this.InitPlay(this.Play.Name, alreadyClosed);
		}


		public void ResetRetry()
		{
			mErrorHelper.Reset();
		}


		/// <summary>ホストとして相談開始する</summary>
		public bool StartInviteAsHost(ImmutablePvPBattleOpponentModel opponent, PvPReadyType pvpType)
		{
			// A non-null PlayServer means an invitation is already under way from either side, so
			// a second one is refused with false.
			if(PlayServer != null) {
				return false;
			}

			IsHost = true;
			this.ReadyStarted = true;
			this.PvPType = pvpType;

			this.Opponent = opponent;
			this.OpponentId = opponent.UserId.ToString();
			this.IsOpponentNPC = opponent.IsNPC;
			// WaitAuthPlay polls until this value is non-null.
			this.PlayServer = opponent.PlayServer;
			return true;
		}


		public void SetOwnDeck(CardDeckModel deck)
		{
			OwnDeck = deck;
		}

		/// <summary>
		/// Waits until the opponent lookup finishes. An API error is reported through the error
		/// callback, and the loop ends either way.
		/// </summary>
		public IEnumerator RetrieveOpponent()
		{
			// Both callbacks clear the flag, so the coroutine ends on success or failure. On
			// failure Opponent keeps its previous value.
			bool wating = true;

			var api = new PvPBattleOpponentAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, ImmutablePvPBattleOpponentModel opponent) => {
					Opponent = opponent;
					wating = false;
				},

				(AppAPI sender, APIError apiError) => {
					OnAPIError(apiError);
					wating = false;
				}
			);
			// Depends on OpponentId and IsOpponentNPC already being set.
			api.Send(this.OpponentId, IsOpponentNPC);

			while (wating) {
				yield return null;
			}
		}

		public IEnumerator WaitAuthLiveAsGuest()
		{
			string error = null;
			if (!AuthedLive) {
				var server = UserManager.Instance.Session.LiveServer;
				var session = UserManager.Instance.Session.Session;
				// Stamina is passed as sufficient and the promotion grade as 0.
				var haveEnoughStamina = true;
				int promotionBattleGrade = 0;
				var strength = UserManager.Instance.User.Strength;
				// The closure stores the connect error when it arrives. Each retry pass below
				// reads its current value.
				Live.Connect(server, session, UInt64.Parse(UserId), haveEnoughStamina, promotionBattleGrade, strength, (errorMessage) => {
					error = errorMessage;
				});
			} else {
				yield break;
			}

			// Each pass hands the latest error to the helper's retry. On success the helper's
			// retry state is reset so later steps start fresh.
			while(!this.AuthedLive) {
				yield return mErrorHelper.RetryAuthLive(error);
				if(this.AuthedLive) {
					mErrorHelper.Reset();
					yield break;
				}
				yield return null;
			}
		}


		public IEnumerator WaitInviteAsGuest()
		{
			// Enter票で招待を受け、対戦相手、対戦タイプを取得
			while(!Live.InvitedFromHost) {
				// The loop keeps polling, so SOCKET_ERROR is reported on every frame while the
				// connection stays in error.
				if(Live.IsError || Live.Disconnected) {
					OnActionError(PvPReadyStatus.SOCKET_ERROR);
				}
				yield return null;
			}
			var hostUserId = Live.OpponentId.ToString();
			// Handles an invitation that arrives after this player has already invited someone as
			// host.
			if(IsHost) {
				// 既にホストとして、ゲストと対戦通知済みのため
				if(hostUserId != OpponentId) {
					// An invitation from anyone other than the invited opponent ends the coroutine
					// with no state change, and this player stays host.
					yield break;
				}
				else if(hostUserId == OpponentId && ulong.Parse(UserId) > ulong.Parse(hostUserId)) {
					// クロス招待で衝突したので、自身がゲスト側
					while(true) {
						// On a crossed invitation, the player with the larger numeric user id
						// stays here and yields forever while keeping host state. With ids 9 and
						// 5, player 9 waits here and player 5 falls through to become guest.
						yield return null;
					}
				}
			}
			// Runs before the invitation values are copied, because InitPlay clears those same
			// properties and sets IsHost to false.
			LeavePlay();

			this.OpponentId = hostUserId;
			this.BoardId = Live.BoardId;
			this.PlayServer = Live.PlayServer;
			// A type string that cannot be parsed falls back to UNKNOWN.
			this.PvPType = AppModel.ParseEnum<PvPReadyType>(Live.PvPType, PvPReadyType.UNKNOWN);
			this.RoomId = Live.RoomId;
			this.IsHost = false;
		}


		public IEnumerator WaitAuthPlay()
		{
			// Waits until StartInviteAsHost or WaitInviteAsGuest supplies the server.
			while(PlayServer == null) {
				yield return null;
			}
			string error = null;
			var session = UserManager.Instance.Session.Session;
			var userId = ulong.Parse(UserId);
			Play.Connect(PlayServer, session, userId, (errorMessage) => {
				error = errorMessage;
			});

			while(!AuthedPlay) {
				yield return mErrorHelper.RetryAuthPlay(error);
				if(AuthedPlay) {
					mErrorHelper.Reset();
					yield break;
				}
				yield return null;
			}
		}


		public IEnumerator WaitCreateRoomAsHost()
		{
			string error = null;
			// BoardId must already be set through DecideBoardIdAsHost, and OpponentId and PvPType
			// through StartInviteAsHost.
			Play.CreateRoom(OpponentId.ToString(), PvPType.ToString(), BoardId, null,  (errorMessage) => {
				error = errorMessage;
			});

			// Either the host entering the room or the opponent having already come in counts as
			// success.
			while(!Play.EnteredRoomAsHost && !Play.ComeinOpponent) {
				yield return this.mErrorHelper.RetryCreateRoomAsHost(error);
				if(Play.EnteredRoomAsHost || this.Play.ComeinOpponent) {
					mErrorHelper.Reset();
				} else {
					yield return null;
				}
			}
			// The room id is taken from the connection once creation succeeds.
			RoomId = Play.RoomId;
		}


		public void DecideBoardIdAsHost(string boardId)
		{
			this.BoardId = boardId;
		}


		public IEnumerator WaitEnterRoomAsGuest()
		{
			string error = null;
			// RoomId comes from the invitation copied in WaitInviteAsGuest.
			Play.EnterRoom(RoomId, null, (errorMessage) => {
				error = errorMessage;
			});

			while(!Play.EnteredRoomAsGuest) {
				yield return mErrorHelper.RetryEnterRoomAsGuest(error);
				// The helper's success flag also ends the wait, even before EnteredRoomAsGuest
				// becomes true.
				if(mErrorHelper.IsSuccess || Play.EnteredRoomAsGuest) {
					mErrorHelper.Reset();
					yield break;
				}
				yield return null;
			}
		}

		
		public IEnumerator WaitConfirmInviteStateAsGuest()
		{
			// Polls a flag held by PvPReadyHelper. The waiting flag set afterwards is cleared by
			// SetAcceptStateAsGuest.
			while(!PvPReadyHelper.ValidConfirmInvitationState) {
				yield return null;
			}
			this.WaitingConfirmAcceptAsGuest = true;
		}

		public void SetAcceptStateAsGuest()
		{
			this.WaitingConfirmAcceptAsGuest = false;
		}

		/// <summary>
		/// ゲストが対戦をタイムアウトせずに行うか(『了解』が選択されたか)を確認する
		/// </summary>
		/// <returns></returns>
		public IEnumerator WaitConfirmAcceptAsGuest()
		{
			// If WaitConfirmInviteStateAsGuest has not set the flag, the loop below ends at once.
			this.ReadyStarted = true;
			while(WaitingConfirmAcceptAsGuest) {
				yield return null;
			}
		}

		/// <summary>
		/// ホストがゲストの対戦承諾を待機する
		/// </summary>
		/// <returns></returns>
		public IEnumerator WaitAcceptInviteAsHost()
		{
			// ゲストの対戦受諾を待つ
			WaitingAcceptInviteAsHost = true;
			// A one-shot listener. The guest's SendGameAcceptToHost sends the command that clears
			// the flag.
			Play.ListenOneShoot(CommandType.ACCEPT_INVITE, (data) => {
				WaitingAcceptInviteAsHost = false;
			});

			while(WaitingAcceptInviteAsHost) {
				yield return null;
			}
		}


		public void SetWaitingDeckStates()
		{
			// From here on, a Play disconnect only sets a flag, which the deck coroutines turn
			// into a SOCKET_ERROR report.
			Play.OnDisconnectPlayer = OnDisconnectInWaitingOpponentDeck;
		}


		public IEnumerator WaitOpponentDeckNo(int timeoutSeconds = int.MaxValue)
		{
			// With the default timeout of int.MaxValue, the listener effectively waits without a
			// limit.
			return Routine.Serial(
				RetrieveOpponentDeckNo(timeoutSeconds)
			);
		}


		public IEnumerator WaitOpponentDeckToNPC()
		{
			// For NPC opponents the deck comes from the opponent model, with no server request.
			OpponentDeckNo = Opponent.NPCDeck.No.ToString();
			OpponentTrialDeckId = Opponent.NPCDeck.TrialDeckId;
			OpponentDeck = Opponent.NPCDeck;
			yield break;
		}


		public IEnumerator WaitRetrieveOpponentDeck()
		{
			return Routine.Serial(
				RetrieveOpponentDeck()
			);
		}

		public IEnumerator SendGameAcceptToHost()
		{
			// CONNECTING marks the pending state. The Game callback replaces it with OK or with a
			// status mapped by the error helper.
			var status = PvPReadyStatus.CONNECTING;
			// The body is built as text and parsed with SimpleJSON.
			var data = ToGameJSON("{accept: " + true + "}");
			var command = CommandType.ACCEPT_INVITE;
			Game(command, data, (PvPReadyStatus newStatus) => {
				status = newStatus;
			});

			while(status == PvPReadyStatus.CONNECTING) {
				yield return null;
			}

			if(status != PvPReadyStatus.OK) {
				OnActionError(status, "対戦の承諾送信に失敗しました。");
				// After reporting, the coroutine yields once and ends.
				yield return null;
			}
		}

		public IEnumerator SendGameOwnDeckNo()
		{
			var status = PvPReadyStatus.CONNECTING;
			string json = null;
			// Trial decks also send their trial deck id. For example, deck 3 of another type is
			// sent as "{deck_no: 3}".
			if(OwnDeck.Type == DeckType.TRIAL_DECK) {
				json = "{deck_no: " + OwnDeck.No + ", trial_deck_id: " + OwnDeck.TrialDeckId + "}";
			} else {
				json = "{deck_no: " + OwnDeck.No + "}";
			}
			var data = ToGameJSON(json);
			var command = CommandType.DECK_NO;
			Game(command, data, (resultStatus) => {
				status = resultStatus;
			});

			while(status == PvPReadyStatus.CONNECTING) {
				yield return null;
			}

			if(status != PvPReadyStatus.OK) {
				OnActionError(status, "自分のデッキ送信に失敗しました");
				yield return null;
			}
			// For the guest, sending its deck is the last step; the host completes in
			// RetrieveOpponentDeck instead.
			if(!this.IsHost) {
				this.ReadyCompleted = true;
			}
		}


		void InitLive(string name)
		{
			if(this.Live != null) {
				this.Live.Leave();
				this.Live = null;
			}

			this.Live = new PvPLiveConnection(name);
		}


		void InitPlay(string name, bool alreadyClosed = false)
		{
			if(this.Play != null) {
				// A live connection that is not already closed is left, a live one already closed
				// is destroyed, and a dead one is simply dropped.
				if(!alreadyClosed && Play.IsAlive) {
					// プレイ中
					this.Play.Leave(null, (error)=> {});
				} else if (Play.IsAlive) {
					this.Play.Destroy();
				}
				this.Play = null;
			}

			this.Play = new PvPPlayConnection(name);

			// Clearing every field lets a rebuilt Play connection start a new preparation from
			// empty state.
			IsHost = false;
			OpponentId = null;
			Opponent = null;
			this.OwnDeck = null;
			this.OpponentDeck = null;
			OpponentDeckNo = null;
			OpponentTrialDeckId = null;
			PvPType = PvPReadyType.UNKNOWN;
			BoardId = null;
			RoomId = null;

			PlayServer = null;

			WaitingConfirmAcceptAsGuest = false;
			WaitingAcceptInviteAsHost = false;

			ReadyStarted = false;
			ReadyCompleted = false;

			this.mDisconnectedInWaitingDeck = false;
		}


		IEnumerator RetrieveOpponentDeckNo(int timeoutSeconds)
		{
			// deck_no is stored as a string. A missing trial_deck_id stays null, which makes
			// RetrieveOpponentDeck use the normal deck API. A timeout reports ERRORS_PVP_TIMEOUT
			// through the action-error callback.
			Play.ListenOneShoot(CommandType.DECK_NO, (data) => {
				OpponentDeckNo = (string) data["deck_no"];
				OpponentTrialDeckId = AppModel.ParseJSONValue<string>(data, "trial_deck_id", null);
			}, timeoutSeconds, () => {
				// タイムアウトが発生
				OnActionError(PvPReadyStatus.ERRORS_PVP_TIMEOUT, "対戦相手のデッキ通知の待機にタイムアウトしました。");
			});

			while(OpponentDeckNo == null) {
				// While waiting, each pass that finds the disconnect flag set reports a socket
				// error.
				if(mDisconnectedInWaitingDeck) {				
					OnDisconncted();
					yield return null;
				}
				yield return null;
			}
		}


		IEnumerator RetrieveOpponentDeck()
		{
			// Needs both the opponent's deck number and the own deck; otherwise an
			// ERRORS_DECK_NOSUCHDECK error goes to the API callback and the coroutine ends.
			if(OpponentDeckNo == null || OwnDeck == null) {
				Debug.LogError("OpponentDeckNo or OwnDeck is null.");
				var error = new APIError(APIStatus.ERRORS_DECK_NOSUCHDECK, "OpponentDeckNo or OwnDeck is null.", null);
				OnAPIError(error);
				yield break;
			}

			if(OpponentTrialDeckId == null) {
				var api = new PvPBattleOpponentDeckAPI(UserManager.Instance.Session);
				api.RegisterCallback(
					(AppAPI sender, CardDeckModel deck) => {
						OpponentDeck = deck;
					},

					(AppAPI sender, APIError apiError) => {
						OnAPIError(apiError);
					}
				);
				// A trial own deck requests the opponent's deck as NORMAL; any other type is
				// requested as the same type, e.g. CUP for CUP.
				var deckType = OwnDeck.Type == DeckType.TRIAL_DECK ? DeckType.NORMAL : OwnDeck.Type;
				api.Send(OpponentId, int.Parse(OpponentDeckNo), deckType);
			} else {
				var api = new PvPBattleOpponentTrialDeckAPI(UserManager.Instance.Session);
				api.RegisterCallback(
					(AppAPI sender, CardDeckModel deck) => {
						OpponentDeck = deck;
					},

					(AppAPI sender, APIError apiError) => {
						OnAPIError(apiError);
					}
				);
				api.Send(OpponentId, OpponentTrialDeckId);
			}

			// Only the success callback sets OpponentDeck, so this wait ends only after a deck
			// arrives.
			while(OpponentDeck == null) {
				yield return null;
			}

			if(mDisconnectedInWaitingDeck) {
				OnDisconncted();
				yield return null;
			}

			// The host is ready once the opponent's deck is loaded.
			if(this.IsHost) {
				this.ReadyCompleted = true;
			}
		}

		public IEnumerator WaitOwnDeck()
		{
			// Waits for SetOwnDeck. Trial decks are used as given, and other decks are refetched
			// from the server.
			while(OwnDeck == null) {
				if(mDisconnectedInWaitingDeck) {
					OnDisconncted();
				}
				yield return null;
			}
			if(OwnDeck.Type == DeckType.TRIAL_DECK) {
				yield break;
			}

			var waiting = true;
			var api = new PvPBattleDeckAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, CardDeckModel deck) => {
					OwnDeck = deck;
					waiting = false;
				},

				(AppAPI sender, APIError apiError) => {
					OnAPIError(apiError);
				}
			);
			api.Send(OwnDeck.No, OwnDeck.Type);
			// Only the success callback clears the flag.
			while(waiting) {
				if(mDisconnectedInWaitingDeck) {
					OnDisconncted();
				}
				yield return null;
			}
		}

		SimpleJSON.JSONClass ToGameJSON(string data)
		{
			// The cast yields null when the parsed node is not an object.
			return SimpleJSON.JSONNode.Parse(data) as SimpleJSON.JSONClass;
		}

		void OnAPIError(APIError apiError)
		{
			if(this.mAPIErrorCallback != null) {
				this.mAPIErrorCallback(apiError);
			}
		}

		internal void OnActionError(PvPReadyStatus status, string displayMessage = null)
		{
			if(this.mActionErrorCallback != null) {
				this.mActionErrorCallback(status, displayMessage);
			}
		}

		void Game(CommandType command, SimpleJSON.JSONClass json, Action<PvPReadyStatus> callback)
		{
			// A null body is sent as an empty object. Success maps to OK, and a failure maps to
			// the status the error helper derives from the message.
			Play.Game(command, json != null ? json : new SimpleJSON.JSONClass(),
				() => {
					callback(PvPReadyStatus.OK);
				},
				(string error) => {
					callback(mErrorHelper.ToStatus(error));
				}
			);
		}

		void OnDisconnectInWaitingOpponentDeck()
		{
			// Installed as the Play disconnect handler by SetWaitingDeckStates.
			mDisconnectedInWaitingDeck = true;
		}

		void OnDisconncted()
		{
			OnActionError(PvPReadyStatus.SOCKET_ERROR, "接続が切断されました。インターネット接続を確認してください。");
		}
	}
}
