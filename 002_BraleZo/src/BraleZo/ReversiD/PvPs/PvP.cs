/*
 * Holds the state of one player-versus-player match as a shared singleton. Instance lazily creates
 * an empty match, Replace swaps in another (such as one rebuilt by the JSON constructor), and
 * Destroy tears it down and clears it. Initialize fills in the match, maps the ready-type code to
 * a PvPType and listens for the opponent disconnecting. The coroutines PrepareBattle and then
 * StartBattle run a host/guest handshake: the host sends shuffled decks, initiative, board and
 * start data, and the guest waits for them and applies them. During play, PvPStatusChecker polls
 * the server every 45 seconds and reports a message through a callback when the battle status
 * looks abnormal.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BraleZo.ReversiD.PvPs
{
	public class PvP
	{
		/// <summary>
		/// Singleton backing field. Destroy clears it, and so does a failed check call in
		/// StartBattle; the coroutines test it for null so they stop after teardown.
		/// </summary>
		static PvP instance;

		/// <summary>
		/// Created on the first StartPvPStatusCheck and then reused for later starts.
		/// </summary>
		PvPStatusChecker _statusChecker;

		/// <summary>
		/// Holds the class-match before/after data. It is set by the JSON constructor or by
		/// SetClassMatch, and stays null otherwise.
		/// </summary>
		ClassMatchRegistProxy _classMatchRegistProxy;

		// 相手が切断したかどうか
		bool IsOpponentDisconnected = false;


		/// <summary>
		/// Used only by Instance. OpponentID starts empty rather than null.
		/// </summary>
		PvP() {
			OpponentID = String.Empty;
		}

		/// <summary>
		/// Json.NET rebuilds a match through this constructor; colosseumId is read from the
		/// "PvPEventBattleId" JSON property. Decks, shuffled decks, the NPC connection, trial IDs
		/// and target date/season are not restored. Unlike Initialize, this constructor does not
		/// attach OnDisconnectOpponent to the play connection.
		/// </summary>
		[JsonConstructor]
		public PvP(bool isHost, PvPPlayConnection playServer, 
				   string playerID, string opponentID, string playerName, string opponentName, PvPType pvPType, PvPReadyType pvPTypeDetail, double matchingTimeSeconds, bool isOpponentNPC, 
				   [JsonProperty("PvPEventBattleId")] string colosseumId, ImmutableBonusListModel allBonusList, bool isCupLastDay, ClassMatchRegistProxy classMatchRegistProxy,
			       string playerClassRankId, string opponentClassRankId, BWMatchTeam bwOwnerTeam, BWMatchTeam bwOpponentTeam, string blackTeamName, string whiteTeamName)
		{
			this.IsHost = isHost;
			this.PlayServer = playServer;
			this.PlayerID = playerID;
			this.OpponentID = opponentID;
			this.PlayerName = playerName;
			this.OpponentName = opponentName;
			this.PvPType = pvPType;
			this.PvPTypeDetail = pvPTypeDetail;
			this.MatchingTimeSeconds = matchingTimeSeconds;
			this.IsOpponentNPC = isOpponentNPC;
			PvPEventBattleId = colosseumId;
			AllBonusList = allBonusList;
			IsCupLastDay = isCupLastDay;
			this._classMatchRegistProxy = classMatchRegistProxy;
			this.PlayerClassRankId = playerClassRankId;
			this.OpponentClassRankId = opponentClassRankId;
            this.BWOwnerTeam = bwOwnerTeam;
            this.BWOpponentTeam = bwOpponentTeam;
            this.BlackTeamName = blackTeamName;
            this.WhiteTeamName = whiteTeamName;
		}


		/// <summary>
		/// Never returns null: after Destroy or Replace(null), the next read creates a fresh empty
		/// match.
		/// </summary>
		public static PvP Instance { 
			get { 
				if (instance == null) {
					instance = new PvP ();
				}
				return instance;
			}
		}

		public static void Replace(PvP pvp)
		{
			instance = pvp;
		}


		public bool IsHost { get; private set; }
		public PvPPlayConnection PlayServer { get; private set; }

		public string PlayerID { get; private set; }
		public string OpponentID { get; private set; }

		public string PlayerName { get; private set; }
		public string OpponentName { get; private set; }

		public string PlayerClassMatchID { get; private set; }
		public string OpponentClassMatchID { get; private set; }

		public PvPType PvPType { get; private set; }
		public PvPReadyType PvPTypeDetail { get; private set; }

		public double MatchingTimeSeconds { get; private set; }
		public bool IsOpponentNPC { get; private set; }
		public string NPCDeckToken{ get; private set; }

		public string PvPEventBattleId { get; private set; }

        public int HostContinuousWinCount { get; private set; }
        public int GuestContinuousWinCount { get; private set; }
        public int HostRanking { get; private set; }
        public int GuestRanking { get; private set; }
        public bool IsCupLastDay { get; private set; }

        public BWMatchTeam BWOwnerTeam { get; private set; }
        public BWMatchTeam BWOpponentTeam { get; private set; }
        public int BWNumber { get; private set; }
        public int BWDateNumber { get; private set; }

        public string BlackTeamName { get; private set; }
        public string WhiteTeamName { get; private set; }
        

        /// <summary>
        /// Decks are not serialized. The Opponent_* getters below dereference OpponentsDeck, so it
        /// must be set by Initialize or by this setter before they are read.
        /// </summary>
        [JsonIgnore]
        public ImmutableDeckModel PlayersDeck { get; set; }
		[JsonIgnore]
		public ImmutableDeckModel OpponentsDeck { get; set; }
        [JsonIgnore]
        public int Opponent_DeckNO { get { return OpponentsDeck.Id; } }
        [JsonIgnore]
        public int Opponent_TotalHP { get { return OpponentsDeck.TotalHP; } }
        [JsonIgnore]
        public int Opponent_TotalATK { get { return OpponentsDeck.TotalATK; } }

		/// <summary>
		/// The host fills these from its own decks in PrepareBattle. The guest fills them from the
		/// host's message in AcceptPreparing.
		/// </summary>
		[JsonIgnore]
		public SimpleJSON.JSONNode ShuffledDeck_Host { get; set; }
		[JsonIgnore]
		public SimpleJSON.JSONNode ShuffledDeck_Guest { get; set; }

		[JsonIgnore]
		PvNPCConnection pvNPCConnection { get; set; }

        [JsonIgnore]
        public ClassMatchRegistProxy ClassMatchRegistProxy {
            get {
                return _classMatchRegistProxy;
            }
        }

        /// <summary>
        /// Replaces any earlier proxy with one built from the given match and stores the battle
        /// result on it.
        /// </summary>
        public void SetClassMatch(ClassMatchVO classMatchVO, BattleResult result)
        {
            _classMatchRegistProxy = new ClassMatchRegistProxy(classMatchVO);
            _classMatchRegistProxy.ClassMatch.SetResult(result);
        }

        [JsonIgnore]
        public string ClassMatch_Before {
            get {
                // Returns null when no proxy has been set.
                return _classMatchRegistProxy == null ? null : _classMatchRegistProxy.ClassMatch_Before;
            }
        }

        [JsonIgnore]
        public JSONNode ClassMatch_Before_JSON {
            get {
                // Each read parses the string again. It returns null for a null or empty string,
                // so there is no parse call on missing data.
                return !string.IsNullOrEmpty(ClassMatch_Before) ? JSON.Parse(ClassMatch_Before) : null;
            }
        }
        [JsonIgnore]
        public string ClassMatch_After {
            get {
                return _classMatchRegistProxy == null ? null : _classMatchRegistProxy.ClassMatch_After;
            }
        }

        [JsonIgnore]
        public JSONNode ClassMatch_After_JSON {
            get {
                return !string.IsNullOrEmpty(ClassMatch_After) ? JSON.Parse(ClassMatch_After) : null;
            }
        }


        [JsonIgnore]
        public bool IsSimulation { get; set; }

        /// <summary>
        /// Colosseum, Cup and BW are kept as raw JSON strings so they serialize as-is. Their *_JSON
        /// properties parse them on every read and return null when the string is empty.
        /// </summary>
        public string Colosseum {get; set;}
        [JsonIgnore]
        public JSONNode Colosseum_JSON {
            get {
                return !string.IsNullOrEmpty (Colosseum) ? JSON.Parse (Colosseum) : null;
            }
        }

        public string Cup { get; set; }
        [JsonIgnore]
        public JSONNode Cup_JSON
        {
            get
            {
                return !string.IsNullOrEmpty(Cup) ? JSON.Parse(Cup) : null;
            }
        }

        public string BW { get; set; }
        [JsonIgnore]
        public JSONNode BW_JSON
        {
            get
            {
                return !string.IsNullOrEmpty(BW) ? JSON.Parse(BW) : null;
            }
        }

        [JsonIgnore]
		public ImmutableBonusListModel AllBonusList { get; private set; }

		// トライアル開発用
		[JsonIgnore]
		public string OwnerTrialDeckId { get; private set; }
		[JsonIgnore]
		public string OpponentTrialDeckId { get; private set; }

		[JsonIgnore]
		public string TargetDate { get; private set; }
		[JsonIgnore]
		public string TargetSeason { get; private set; }

		public string PlayerClassRankId { get; private set; }
		public string OpponentClassRankId { get; private set; }

		/// <summary>
		/// Sets up the match for a new battle. play must not be null, because the disconnect
		/// handler is attached to it further down.
		/// </summary>
		public void Initialize(bool isHost, 
		                       PvPPlayConnection play, 
		                       string playerID, string opponentID, string playerName, string opponentName, string playerClassMatchId, string opponentClassMatchId,
		                       ImmutableDeckModel playersDeck, ImmutableDeckModel opponentDeck, 
		                       PvPReadyType pvpType, 
		                       double matchingTimeSeconds, bool isOpponentNPC, string npcDeckToken,
		                       string pvpEventBattleId,
		                       ImmutableBonusListModel allBonusList, bool isCupLastDay,
		                       string ownerTrialDeckId, string opponentTrialDeckId,
		                       string targetSeason, string targetDate,
		                       string playerClassRankId,
		                       string opponentClassRankId, int bwNumber, int bwDateNumber)
		{
			this.IsHost = isHost;
			this.PlayServer = play;

			this.PlayerID = playerID;
			this.OpponentID = opponentID;
			this.PlayerName = playerName;
			this.OpponentName = opponentName;
			this.PlayerClassMatchID = playerClassMatchId;
			this.OpponentClassMatchID = opponentClassMatchId;

			this.PlayersDeck = playersDeck;
			this.OpponentsDeck = opponentDeck;

			this.PvPTypeDetail = pvpType;
			// Maps the ready code to the broad match type. For example, FL, FN, FD and QU all
			// become VS_FRIEND, CM becomes CLASS_MATCH, and any code not listed becomes UNKNOWN.
			switch (pvpType) {
				case PvPReadyType.FL:
				case PvPReadyType.FN:
				case PvPReadyType.FD:
				case PvPReadyType.QU:
					this.PvPType = PvPType.VS_FRIEND;
					break;
				case PvPReadyType.CM:
					this.PvPType = PvPType.CLASS_MATCH;
					break;
				case PvPReadyType.CS:
					this.PvPType = PvPType.COLOSSEUM;
					break;
				case PvPReadyType.CP:
					this.PvPType = PvPType.CUP;
					break;
                case PvPReadyType.BW:
                    this.PvPType = PvPType.BW;
                    break;
				default:
					this.PvPType = PvPType.UNKNOWN;
					break;
			}

			this.MatchingTimeSeconds = matchingTimeSeconds;
			this.IsOpponentNPC = isOpponentNPC;
			this.NPCDeckToken = npcDeckToken;

			this.PvPEventBattleId = pvpEventBattleId;

			// The NPC connection exists only for a known match type against an NPC; Suspend does
			// nothing without it.
			if (PvPType != PvPType.UNKNOWN && IsOpponentNPC) {
				pvNPCConnection = new PvNPCConnection();
			}

			AllBonusList = allBonusList;
			IsCupLastDay = isCupLastDay;

			OwnerTrialDeckId = ownerTrialDeckId;
			OpponentTrialDeckId = opponentTrialDeckId;

			// Routes the connection's opponent-disconnect event to OnDisconnectOpponent; Destroy
			// detaches it again.
			PlayServer.DisconnectOpponentHandler	+=	OnDisconnectOpponent;

			TargetSeason = targetSeason;
			TargetDate = targetDate;

			PlayerClassRankId = playerClassRankId;
			OpponentClassRankId = opponentClassRankId;
            BWNumber = bwNumber;
            BWDateNumber = bwDateNumber;
        }


		// テスト用
		public void SetPvPType(string s)
		{
			if (string.IsNullOrEmpty(s)) {
				return;
			}
			// A null or empty string leaves the current type unchanged.
			PvPType = ConvertPvPType(s);
		}

		/// <summary>
		/// Unlike the switch in Initialize, CP and BW are not listed here. Those codes, and any
		/// other string except "UNKNOWN", fall through to VS_FRIEND.
		/// </summary>
		PvPType ConvertPvPType(string type)
		{
			switch ( type ) {
				case "FD":
				case "FL":
				case "FN":
				case "QU":
					return PvPType.VS_FRIEND;
				case "CM":
					return PvPType.CLASS_MATCH;
				case "CS":
					return PvPType.COLOSSEUM;
				case "UNKNOWN":
					return PvPType.UNKNOWN;
			}
			return PvPType.VS_FRIEND;
		}

		// テスト用
		public void SetPvPType(PvPType t)
		{
			PvPType = t;
		}

		public override string ToString ()
		{
			return string.Format ("----------- PvP ---------------\n\tisHost: {0}\n\tplayerID: {1}\n\topponentID: {2}\n\tpvpType: {3}\n\tpvpTypeDetail: {4}\n\t<<<<<<< playersDeck >>>>>>>\n\t{5}\n\t<<<<<<< opponentDeck >>>>>>>\n\t{6}",
			                       this.IsHost, PlayerID, OpponentID, PvPType, PvPTypeDetail, PlayersDeck, OpponentsDeck);

		}

		/// <summary>
		/// Swaps only the connection; the disconnect handler is not attached to the new one here.
		/// </summary>
		public void SetPlayServerForRecovery(PvPPlayConnection play)
		{
			this.PlayServer = play;
		}

		// 相手が切断した
		public void OnDisconnectOpponent(object sender, DisconnectOpponentEventArgs e)
		{
			IsOpponentDisconnected = true;
			PvPSequence.DisconnectOpponent(PlayServer);
		}

		/// <summary>
		/// The host stores these values and SendStarting sends them; the guest receives them in
		/// AcceptStarting.
		/// </summary>
		public void SetCupBattleInfo(int hostContinuousWinCount, int guestContinuousWinCount, int hostRanking, int guestRanking)
		{
			this.HostContinuousWinCount = hostContinuousWinCount;
			this.GuestContinuousWinCount = guestContinuousWinCount;
			HostRanking = hostRanking;
			GuestRanking = guestRanking;
		}

        public void SetBWBattleInfo(BWMatchTeam bwOwnerTeam, BWMatchTeam bwOpponentTeam, string blackTeamName, string whiteTeamName)
        {
            this.BWOwnerTeam = bwOwnerTeam;
            this.BWOpponentTeam = bwOpponentTeam;
            this.BlackTeamName = blackTeamName;
            this.WhiteTeamName = whiteTeamName;
        }

        public void StopHeartBeat()
        {
            if (PlayServer != null)
            {
                PlayServer.StopHeartBeat();
            }
        }

        // バトル開始前にシャッフル後の配牌情報交換
        public IEnumerator PrepareBattle(GameMaster gameMaster, BattleSnapShoot snapshoot,
                                         System.Action<string> callback_opponentDisconnect)
		{
			// 先攻後攻
			bool hasPlayerInitiative = gameMaster.HasPlayerInitiative;
			// These are the live decks from gameMaster; the guest branch overwrites their order in
			// place.
			MutableDeckModel playersDeck = gameMaster.PlayersDeck;
			MutableDeckModel opponentsDeck = gameMaster.OpponentsDeck;

			// A callback clears the flag, and the loop below yields one frame at a time until it
			// does.
			bool waiting = true;
			// The host's shuffle is the one both sides use. The host's own deck is recorded as the
			// host deck and its opponent's deck as the guest deck.
			if (IsHost) {
                ShuffledDeck_Host = playersDeck.ToJSON_simple();
				ShuffledDeck_Guest = opponentsDeck.ToJSON_simple();


				SendPreparing(hasPlayerInitiative, gameMaster.BattleEnv.GetEnv(1), 
				              ()=>{
					waiting = false;
				});
				while (waiting) { yield return null; }


			} else {
				// The success and error callbacks both only end the wait. A disconnect is detected
				// afterwards through IsOpponentDisconnected.
				AcceptPreparing(gameMaster, 
				                ()=>{
					waiting = false;
				},
				                ()=>{
					waiting = false;
				});

				while (waiting) { yield return null; }
				if (IsOpponentDisconnected) {
					if (callback_opponentDisconnect != null) {
						callback_opponentDisconnect ("バトルが始まる前に相手が離脱しました。");
					}
					yield break;
				}
				
				// A null instance means Destroy, or a failed check call, ran while this coroutine
				// was waiting, so nothing more is applied.
				if (instance == null) {
					yield break;
				}
				
				// 相手から送られてきたシャッフル後の配牌で上書き
                playersDeck.Replace(ShuffledDeck_Guest);
                opponentsDeck.Replace(ShuffledDeck_Host);

                // Keeps the registry's entries pointing at the decks that were just reordered.
                DeckRegistry.Instance.Replace(PlayerType.PLAYER, 1, playersDeck);
                DeckRegistry.Instance.Replace(PlayerType.OPPONENT, 1, opponentsDeck);

				// HasPlayerInitiative was set by DecideAttackFirst inside AcceptPreparing. Only
				// the guest records history at this point.
				State battleState = gameMaster.HasPlayerInitiative ? State.PLAYERS_TURN : State.OPPONENT_TURN;
				SavePvPHistory(battleState, gameMaster, snapshoot);
			}
		}

        // バトルスタート待機
        public IEnumerator StartBattle(GameMaster gameMaster, BattleSnapShoot snapshoot, System.Action callback_opponentDisconnect)
		{
			bool waiting = true;
			if (IsHost) {
				// The host sends the battle number and stamp data, then waits for the send to
				// complete.
				SendStarting(gameMaster.Battle.BattleNO, gameMaster.BattleEnv.StampProxy.StampNode, ()=>{
					waiting = false;
				});
				while (waiting) {
					yield return null;
				}
			} else {
				AcceptStarting(gameMaster, ()=>{
					waiting = false;
				}, 
				()=>{
					waiting = false;
				}
				);
				
				while (waiting) { yield return null; }
				if (IsOpponentDisconnected) {
					callback_opponentDisconnect ();
					yield break;
				}
				if (instance == null) {
					yield break;
				}

				// サーバにバトルスタートを通知
				waiting = true;
				// Only the guest reports the start to the server. On failure it clears the
				// singleton without calling Destroy, and the null check below then ends the
				// coroutine.
				MainBattleBridge.CallPvPCheckAPI (gameMaster.Battle.BattleNO, () => {
					waiting = false;
				}, () => {
					instance = null;
					waiting = false;
				});
				while (waiting) {
					yield return null;
				}

				if (instance == null) {
					yield break;
				}
			}
		}


		void SendPreparing(bool hasInitiative, StageAndBoardInfo sbinfo, System.Action callback)
		{
			JSONClass node = new JSONClass();
			// Sends the ID of whoever moves first. If the host has initiative this is the host's
			// PlayerID; otherwise it is the host's OpponentID.
			node.Add ("initiative",	hasInitiative ? PlayerID : OpponentID);
			node.Add ("deck_host", ShuffledDeck_Host);
			node.Add ("deck_guest", ShuffledDeck_Guest);
			node.Add ("stageAssetID",	sbinfo.StageAssetId);
			node.Add ("boardId",		sbinfo.BoardId);
			
			UnityUtils.StartCoroutine (PvPSequence.Instance.PreparingMessage (PlayServer, node, callback));
		}
		
		void AcceptPreparing(GameMaster gameMaster, System.Action callback, System.Action callback_error)
		{
			UnityUtils.StartCoroutine( PvPSequence.Instance.AcceptPreparingMessage(PlayServer, ((battleInfoMes)=>{
				ShuffledDeck_Host		= battleInfoMes._deckHost;
				ShuffledDeck_Guest		= battleInfoMes._deckGuest;
				// The guest moves first only when the sent initiative ID equals its own PlayerID.
				gameMaster.DecideAttackFirst(battleInfoMes._initiativeOwner == PlayerID );
				gameMaster.BattleEnv.RegisterBoardInfo (battleInfoMes._stageAssetId, battleInfoMes._boardId);

				callback ();
			}), callback_error));
		}

		void SendStarting(string battleNo, JSONNode stampNode, System.Action callback)
		{
			JSONClass node = new JSONClass();
			node.Add ("battleNo",	battleNo);
			// Numbers and enum values are sent as strings; the receiving side reads them back from
			// the message in AcceptStarting.
			node.Add ("hostContinuousWinCount",	HostContinuousWinCount.ToString());
			node.Add ("hostRanking", HostRanking.ToString());
			node.Add ("guestContinuousWinCount", GuestContinuousWinCount.ToString());
			node.Add ("guestRanking", GuestRanking.ToString());
            node.Add("bwOwnerTeam", this.BWOwnerTeam.ToString());
            node.Add("bwOpponentTeam", this.BWOpponentTeam.ToString());
            node.Add ("stampNode", stampNode.ToString());
			UnityUtils.StartCoroutine (PvPSequence.Instance.SendStartingMessage(PlayServer, node, callback));
		}

		void AcceptStarting(GameMaster gameMaster, System.Action callback, System.Action callback_disconnectOpponent)
		{
			UnityUtils.StartCoroutine( PvPSequence.Instance.AcceptStartingMessage(PlayServer, ((battleInfoMes)=>{
				gameMaster.Battle.Start(battleInfoMes._battleNo);
				HostContinuousWinCount = battleInfoMes._hostContinuousWinCount;
				HostRanking = battleInfoMes._hostRanking;
				GuestContinuousWinCount = battleInfoMes._guestContinuousWinCount;
				GuestRanking = battleInfoMes._guestRanking;
                // Swaps perspective: the host's opponent team becomes this side's own team, and
                // the host's team becomes this side's opponent team. A missing name, or one that
                // is not a BWMatchTeam member, gives UNKNOWN instead of letting Enum.Parse throw.
                BWOwnerTeam = (string.IsNullOrEmpty(battleInfoMes._bwOpponentTeam) ||
                               !Enum.IsDefined(typeof(BWMatchTeam), battleInfoMes._bwOpponentTeam)) ?
                    BWMatchTeam.UNKNOWN : (BWMatchTeam)Enum.Parse(typeof(BWMatchTeam), battleInfoMes._bwOpponentTeam);
                BWOpponentTeam = (string.IsNullOrEmpty(battleInfoMes._bwOwnerTeam) ||
                                  !Enum.IsDefined(typeof(BWMatchTeam), battleInfoMes._bwOwnerTeam)) ?
                    BWMatchTeam.UNKNOWN : (BWMatchTeam)Enum.Parse(typeof(BWMatchTeam), battleInfoMes._bwOwnerTeam);
                // The stamp data arrives as a JSON string and is parsed before it is registered.
                gameMaster.BattleEnv.SetAvailableStamp (JSON.Parse (battleInfoMes._stampNode), false);
				callback ();
			}), callback_disconnectOpponent));
		}

		/// <summary>
		/// Forwards turn play to PvPSequence, using the current PlayServer.
		/// </summary>
		public IEnumerator Game_TurnOwner(IPlaceCommand placeCmd, System.Action callback_allowInput, System.Func<IPlaceCommand> timeout, 
		                                  System.Action callback_acceptPutPiece, System.Action callback_acceptTimeout)
		{
			return PvPSequence.Instance.Game_TurnOwner (PlayServer, placeCmd, callback_allowInput, timeout, callback_acceptPutPiece, callback_acceptTimeout);
		}

		// 相手の操作
		public IEnumerator Game_Opponent(IPlaceCommand placeCmd)
		{
			return PvPSequence.Instance.Game_Opponent (PlayServer, placeCmd);
		}

		/// <summary>
		/// Records a snapshot with the NORMAL_RECOVERING state. It is static, so it uses only its
		/// arguments.
		/// </summary>
		public static void SavePvPHistory(State battleState, GameMaster gameMaster, BattleSnapShoot snapshoot)
		{
			// PvPの履歴をsnapshootに登録
			// 通常記録を残す
			snapshoot.RecordSnapshoot(battleState, gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
		}

        /// <summary>
        /// Has an effect only for NPC matches, where Initialize created the NPC connection.
        /// </summary>
        public void Suspend(bool onBackground)
        {
            if (pvNPCConnection != null) {
                pvNPCConnection.Suspend(onBackground, this);
            }
        }


        /// <summary>
        /// Ends at once when there is no connection. Otherwise it yields frame by frame until Leave
        /// reports either success or an error.
        /// </summary>
        public IEnumerator Leave()
        {
            if (PlayServer == null) yield break;

            bool waiting = true;
            string errorMsg = String.Empty;

            PlayServer.Leave(
                ()=> {
                    waiting = false;
                },
                (error) => {
                    waiting = false;
                    errorMsg = error;
                }
            );
            while (waiting) { yield return null; }
        }

        /// <summary>
        /// Order: shut down and detach the connection, destroy the PvPSequence singleton, stop the
        /// status checker, then clear the singleton. The next Instance read then creates an empty
        /// match.
        /// </summary>
        public void Destroy()
        {
            if (PlayServer != null)
            {
                PlayServer.Destroy(null);
                PlayServer.DisconnectOpponentHandler -= OnDisconnectOpponent;
            }

            PvPSequence.Instance.Destroy();
            StopPvPStatusCheck();
            
            instance = null;
        }

        /// <summary>
        /// NPC matches are never polled. Start stops any running check first, so calling this again
        /// restarts the 45-second timer.
        /// </summary>
        internal void StartPvPStatusCheck(Battle battle, Action<string> errorCallback)
        {
            if (IsOpponentNPC)
            {
                return;
            }

            if (_statusChecker == null)
            {
                _statusChecker = new PvPStatusChecker();
            }

            _statusChecker.Start(battle, errorCallback);
        }

        internal void StopPvPStatusCheck()
        {
            if (_statusChecker == null)
            {
                return;
            }

            _statusChecker.Stop();
        }
    }


    /// <summary>
    /// Polls the server about one battle's status on a coroutine. It stops quietly when the battle
    /// has ended, and reports abnormal states through the error callback.
    /// </summary>
    class PvPStatusChecker
    {
        /// <summary>
        /// A tick is 100 ns, so this is 45 × 10,000,000 = 450,000,000 ticks.
        /// </summary>
        static readonly long INTERVAL = TimeSpan.TicksPerSecond * 45;

        long _lastCheckTime = 0L;
        IEnumerator _task;
        Battle _battle;
        Action<string> _errorCallback;

        /// <summary>
        /// Stopping first keeps one coroutine per checker. Setting the clock to now makes the first
        /// poll happen 45 seconds after Start.
        /// </summary>
        internal void Start(Battle battle, Action<string> errorCallback)
        {
            Stop();

            _lastCheckTime = DateTime.Now.Ticks;
            _battle = battle;
            _errorCallback = errorCallback;
            _task = Check();
            UnityUtils.StartCoroutine(_task);
        }

        internal void Stop()
        {
            if (_task == null)
            {
                return;
            }

            UnityUtils.StopCoroutine(_task);
            _task = null;
        }

        IEnumerator Check()
        {
            string errorMsg = null;
            while (true)
            {
                // Waits frame by frame on the local clock until 45 seconds have passed since the
                // last poll.
                while (DateTime.Now.Ticks - _lastCheckTime < INTERVAL)
                {
                    yield return null;
                }

                bool waiting = true;
                bool abort = false;
                errorMsg = null;
                // Possible outcomes: a battle that already has a result, or the status
                // "noplayer_nogame", ends polling silently; "unsettled" keeps polling. Any other
                // status, or a failed call, sets an error message.
                APIProxy.CallPvPCheckAPI(_battle.BattleNO, (api, result) =>
                {
                    string status = result.Result;
                    if (_battle.HasResult)
                    {
                        waiting = false;
                        abort = true;
                        return;
                    }
                    else if (status == "noplayer_nogame")
                    {
                        abort = true;
                    }
                    else if (status != "unsettled")
                    {
                        errorMsg = string.Format("エラーが発生しました\n\nバトルステータスが異常です。\nこのバトルは続行できません。\n\n[{0}]", status);
                    }
                    waiting = false;
                }, (api, error) =>
                {
                    errorMsg = string.Format("エラーが発生しました\n\nバトルのステータスチェックに失敗しました。\n(逆転オセロニアは通信状態の良いところでプレイしてください。)\n\n[{0}]", error.Status);
                    waiting = false;
                });
                // Waits until one of the two callbacks clears the flag.
                while (waiting)
                {
                    yield return null;
                }

                if (abort)
                {
                    yield break;
                }

                if (!string.IsNullOrEmpty(errorMsg))
                {
                    break;
                }

                // The next interval is measured from when this response was handled, not from when
                // the request was sent.
                _lastCheckTime = DateTime.Now.Ticks;
            }

            // The loop is left only through the break, so this runs once, with a non-empty
            // message, and then the coroutine ends.
            UnityEngine.Debug.LogError(errorMsg);
            if (_errorCallback != null)
            {
                _errorCallback(errorMsg);
            }
        }
    }
}
