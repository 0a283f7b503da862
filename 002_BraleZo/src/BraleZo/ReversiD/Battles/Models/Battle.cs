/*
 * Tracks one battle run's wave number, retries and outcome, decides when a reversi match has ended
 * and who won, and computes card attack with leader and cell-tribe multipliers. A Battle is
 * created fresh or rebuilt from JSON, then marked started by Start with a battle number. After
 * that, UpdateBattleResult is called with the current board and decks; it asks CheckEndOfGame,
 * which falls back through HP, piece count and initiative, and stores the result with the end HP
 * and turn. NextBattle and Retry move to the next wave or repeat the current one, clearing the
 * stored result each time. The last PvP battle number is kept in PlayerPrefs so an interrupted
 * match can be recognised later.
 */
using System;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    public class Battle
    {
        #region Constants, static variables

        /// <summary>
        /// Multiplier of 1.0; it is also the threshold HasTribeCellBonus compares against, so any
        /// cell bonus must stay above it to count.
        /// </summary>
        private const float NO_BONUS = 1.0f;
        private const float TRIBE_ADVANTAGE = 1.2f; // 属性ボーナス大.
        private const float TRIBE_DISADVANTAGE = 0.8f; // 属性ボーナス小.
        private const float LEADER_BONUS = 1.0f; // リーダーボーナス.

        /// <summary>
        /// Used when the cell tribe is ALL, for any card tribe except UNKNOWN.
        /// </summary>
        public static readonly float CHARA_BUFF_CELL_BONUS = 1.3f; // バフマス属性アタックボーナス.
        /// <summary>
        /// Used only when the cell tribe equals the card tribe exactly.
        /// </summary>
        public static readonly float TRIBE_CELL_BONUS = 1.5f; // バトル属性アタックボーナス.
        public static readonly float FLIP_BONUS = 1.2f; // 反転ダメージボーナス.

        public static readonly string DefaultStageID = "Scene1-1Hvn";
        public static readonly string DefaultBoardID = "0";

        // 中断したPVP対戦情報保存キー
        public static readonly string LAST_PVP_NOGAME_KEY = "last_pvp_nogame_display";

        #endregion

        /// <summary>
        /// A new battle starts at wave 1, first try, with no result, no error and no battle number,
        /// so IsStarted stays false until Start is called.
        /// </summary>
        public Battle()
        {
            this.BattleID = 1;
            this.TryCount = 1;
            this.ResetResult();
            this.Error = null;
        }

        /// <summary>
        /// Json.NET uses this to rebuild a saved battle, since every property has a private setter;
        /// Error and BattleAPIStatus are not serialized and come back null.
        /// </summary>
        [JsonConstructor]
        public Battle(string battleNO, int battleID, int tryCount,
            BattleResult result, BattleEndReason reason,
            bool isFirstPlay, bool haveChanceFirstPlayReward,
            int battleEndHP_Player, int battleEndHP_Opponent, int battleEndTurn,
            bool isRetryEnable, int? canClearCount)
        {
            this.BattleNO = battleNO;
            this.BattleID = battleID;
            this.TryCount = tryCount;
            this.Result = result;
            this.Reason = reason;
            this.IsFirstPlay = isFirstPlay;
            this.HaveChanceFirstPlayReward = haveChanceFirstPlayReward;
            this.BattleEndHP_Player = battleEndHP_Player;
            this.BattleEndHP_Opponent = battleEndHP_Opponent;
            this.BattleEndTurn = battleEndTurn;
            this.IsRetryEnable = isRetryEnable;
            this.CanClearCount = canClearCount;
        }

        public override string ToString()
        {
            return "[Battle]\n\t"
                + "BattleNO" + ":" + this.BattleNO + ",\n\t"
                + "BattleID" + ":" + this.BattleID + ",\n\t"
                + "TryCount" + ":" + this.TryCount + ",\n\t"
                + "Result" + ":" + this.Result + ",\n\t"
                + "Reason" + ":" + this.Reason
                + "\n\t"
                ;
        }

        /// <summary>
        /// Stays null until Start assigns it; IsStarted depends only on this value.
        /// </summary>
        public string BattleNO { get; private set; }
        public int BattleID { get; private set; }
        /// <summary>
        /// Counts attempts at the current BattleID; NextBattle resets it to 1 and Retry raises it.
        /// </summary>
        public int TryCount { get; private set; }
		public BattleResult Result { get; private set; }
        public BattleEndReason Reason { get; private set; }

        public bool IsFirstPlay { get; private set; }
        public bool HaveChanceFirstPlayReward { get; private set; }

        public bool IsRetryEnable { get; private set; }
        public int? CanClearCount { get; private set; }

        public int BattleEndHP_Player { get; private set; }
		public int BattleEndHP_Opponent{ get; private set; }
        public int BattleEndTurn { get; private set; }

        /// <summary>不正な対戦か（マスターデータが間違っていたり、つなぎ変更したときに発生しうる</summary>
        [JsonIgnore]
        public bool IsInvalidBattle { get { return this.Error != null; } }
        [JsonIgnore]
        public Exception Error { get; set; }
        /// <summary>
        /// 対戦開始に失敗した
        /// </summary>
        [JsonIgnore]
        public bool IsBattleStartFailed
        {
            get
            {
                // A null status counts as not failed; only the four asset-mismatch and
                // class-undecided start errors count as a failed start.
                return this.BattleAPIStatus != null
                    && (
                        this.BattleAPIStatus == APIStatus.ERRORS_PVPBATTLESTART_ASSETUNMATCHED ||
                        this.BattleAPIStatus == APIStatus.ERRORS_BATTLESTART_ASSETUNMATCHED ||
                        this.BattleAPIStatus == APIStatus.ERRORS_BATTLE_CLASSUNDECIDED ||
                        this.BattleAPIStatus == APIStatus.ERRORS_PVPBATTLE_CLASSUNDECIDED
                        );
            }
        }

        [JsonIgnore]
        public APIStatus? BattleAPIStatus { get; set; }

        [JsonIgnore]
        public bool IsStarted { get { return !String.IsNullOrEmpty(BattleNO); } }

        [JsonIgnore]
        public bool IsWin { get { return Result == BattleResult.WIN; } }

        [JsonIgnore]
        public bool IsLose { get { return Result == BattleResult.LOSE; } }

        [JsonIgnore]
        public bool IsClear { get { return Result == BattleResult.CLEAR; } }

        [JsonIgnore]
        public bool IsWinOrClear { get { return IsWin || IsClear; } }

        [JsonIgnore]
        public bool HasResult { get { return Result != BattleResult.UNKNOWN; } }

        /// <summary>
        /// True on the first try of any wave after the first: BattleID 2 with TryCount 1 gives
        /// true, and after Retry (TryCount 2) it gives false; wave 1 always gives false.
        /// </summary>
        [JsonIgnore]
        public bool ReqRecoverHP { get { return (BattleID != 1) && (TryCount == 1); } }

        /// <summary>
        /// Copies only the serialized state, so Error and BattleAPIStatus stay null in the clone.
        /// The new instance first resets its result, then each copied field is overwritten.
        /// </summary>
        public Battle Clone()
        {
            Battle clone = new Battle();
            clone.BattleNO = this.BattleNO;
            clone.BattleID = this.BattleID;
            clone.TryCount = this.TryCount;
            clone.Result = this.Result;
            clone.Reason = this.Reason;
            clone.IsFirstPlay = this.IsFirstPlay;
            clone.HaveChanceFirstPlayReward = this.HaveChanceFirstPlayReward;
            clone.BattleEndHP_Player = this.BattleEndHP_Player;
            clone.BattleEndHP_Opponent = this.BattleEndHP_Opponent;
            clone.BattleEndTurn = this.BattleEndTurn;
            clone.IsRetryEnable = this.IsRetryEnable;
            clone.CanClearCount = this.CanClearCount;

            return clone;
        }

        /// <summary>
        /// Throws if a battle number is already set, so Start can succeed only once per instance;
        /// NextBattle and Retry do not clear BattleNO, so later waves keep the same number.
        /// </summary>
        internal void Start(string battleNO, bool isFirstPlay, bool haveChanceFirstPlayReward, bool isRetryEnable, int? canClearCount)
        {
            if (this.IsStarted) throw new Exception("Battle's already started.");

            this.BattleNO = battleNO;
            this.IsFirstPlay = isFirstPlay;
            this.HaveChanceFirstPlayReward = haveChanceFirstPlayReward;
            this.IsRetryEnable = isRetryEnable;
            this.CanClearCount = canClearCount;
        }

        internal void Start(string battleNO)
        {
            if (this.IsStarted) throw new Exception("Battle's already started.");

            this.BattleNO = battleNO;
        }

		/// <summary>
		/// Advances to the next wave: BattleID 2 becomes 3, TryCount goes back to 1, and the
		/// result, reason, end HP and end turn are cleared.
		/// </summary>
		internal void NextBattle()
		{
			BattleID += 1;
			TryCount = 1;

			ResetResult();

			Debug.Log(string.Format("[Battle] NextBattle:{0}", BattleID));
		}

		/// <summary>
		/// Keeps BattleID and adds one try, clearing the previous result so UpdateBattleResult can
		/// decide again.
		/// </summary>
		internal void Retry()
		{
			TryCount += 1;
			ResetResult();
		}

		private void ResetResult()
		{
			SetResult(BattleResult.UNKNOWN);
			Reason = BattleEndReason.UNKNOWN;
			BattleEndHP_Player = 0;
			BattleEndHP_Opponent = 0;
			BattleEndTurn = 0;
		}

		private void SetWinToPlayer(int battleTotal, BattleEndReason reason, int hpRemain_player, int hpRemain_opponent, int turn)
		{
			// In PvP a player win is always WIN; otherwise only the final wave gives CLEAR. For
			// example, with battleTotal 3, BattleID 2 stores WIN and BattleID 3 stores CLEAR.
			SetResult(ApplicationSettings.IsGameModePvP || BattleID != battleTotal ? BattleResult.WIN : BattleResult.CLEAR);
			SetBattleEnd(reason, hpRemain_player, hpRemain_opponent, turn);
		}

		private void SetWinToOpponent(BattleEndReason reason, int hpRemain_player, int hpRemain_opponent, int turn)
		{
			SetResult(BattleResult.LOSE);
			SetBattleEnd(reason, hpRemain_player, hpRemain_opponent, turn);
		}

		/// <summary>
		/// NextBattle also runs ResetResult, so the net effect matches a plain NextBattle.
		/// </summary>
		public void StartExtraBattle()
		{
			ResetResult();
			NextBattle();
		}

        /// <summary>
        /// 降参したときの処理
        /// </summary>
        public void SetGiveUp(int hpRemain_player, int hpRemain_opponent, int turn)
        {
            SetResult(BattleResult.GIVEUP);
            SetBattleEnd(BattleEndReason.GIVEUP, hpRemain_player, hpRemain_opponent, turn);
        }

		private void SetBattleEnd(BattleEndReason reason, int hpRemain_player, int hpRemain_opponent, int turn)
		{
			Reason = reason;
			// Negative HP left after an overkill is stored as 0.
			BattleEndHP_Player = Mathf.Max(0, hpRemain_player);
			BattleEndHP_Opponent = Mathf.Max(0, hpRemain_opponent);
			BattleEndTurn = turn;
		}

        /// <summary>
        /// 降参を取り消す
        /// </summary>
        public void RevertGiveUp()
        {
            SetResult(BattleResult.UNKNOWN);
        }

        public void SetResult(BattleResult result)
        {
            Result = result;
        }

		/// <summary>
		/// Returns true only when this call recorded a LOSE or a WIN. Any other value from
		/// CheckEndOfGame leaves the stored result untouched and returns false, so play continues.
		/// </summary>
		public bool UpdateBattleResult(IBoard gameBoard, IDeck player, IDeck opponent, int turn, int battleTotal, bool hasPlayerInitiative)
		{
			var resultAndReason = CheckEndOfGame(gameBoard, player, opponent, hasPlayerInitiative);
			switch (resultAndReason.Result)
			{
			case BattleResult.LOSE:
				{
					SetWinToOpponent(resultAndReason.Reason, player.CurrentHP, opponent.CurrentHP, turn);
					return true;
				}
			case BattleResult.WIN:
				{
					SetWinToPlayer(battleTotal, resultAndReason.Reason, player.CurrentHP, opponent.CurrentHP, turn);
					return true;
				}
			default:
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Checks run in a fixed order with player HP first, so when both sides reach 0 HP at once
		/// the player loses.
		/// </summary>
		public ResultAndReason CheckEndOfGame(IBoard gameBoard, IDeck player, IDeck opponent, bool hasPlayerInitiative)
		{
			if (player.CurrentHP <= 0)
			{
				return new ResultAndReason{ Result = BattleResult.LOSE, Reason = BattleEndReason.EMPTY_HP };
			}
			if (opponent.CurrentHP <= 0)
			{
				return new ResultAndReason{ Result = BattleResult.WIN, Reason = BattleEndReason.EMPTY_HP };
			}

			// A side is stuck when the board offers no legal cell for its region.
			bool playerCanNotPlay = !gameBoard.HasPuttableCell(player.Region);
			bool opponentCanNotPlay = !gameBoard.HasPuttableCell(opponent.Region);

			if (playerCanNotPlay && opponentCanNotPlay)
			{
				//両方詰んだら
				if (gameBoard.CompleteOccupation(player.Region))
				{
					//プレイヤーが全部取ってれば勝利
					return new ResultAndReason{Result = BattleResult.WIN, Reason = BattleEndReason.COMPLETE_OCCUPATION };
				}
				if (gameBoard.CompleteOccupation(opponent.Region)) //相手が全部取ってればプレイヤーの負け
				{
					return new ResultAndReason{Result = BattleResult.LOSE, Reason = BattleEndReason.COMPLETE_OCCUPATION };
				}
				//どっちでもなければ判定へ
				return JudgeWinner(gameBoard, player, opponent, hasPlayerInitiative);
			}
			// One side is stuck and the other has no cards left, so neither can progress and the
			// winner is judged. If only one side is stuck but the other still holds cards, play
			// continues.
			if ((opponentCanNotPlay && player.IsEmpty) || (playerCanNotPlay && opponent.IsEmpty))
			{   //相手だけ詰んで、プレイヤーの手札が残ってなければ判定へ
				//プレイヤーだけ詰んで、相手の手札が残ってなければ判定へ
				return JudgeWinner(gameBoard, player, opponent, hasPlayerInitiative);
			}

			// Neither side is out of HP or blocked, so the game goes on.
			return default(ResultAndReason);
		}

		/// <summary>
		/// Tries the HP difference, then the piece count, then initiative. The last step always
		/// gives WIN or LOSE, so a judged game never ends undecided.
		/// </summary>
		private ResultAndReason JudgeWinner(IBoard gameBoard, IDeck player, IDeck opponent, bool hasPlayerInitiative)
		{
			ResultAndReason result;

			result = JudgeWinner_ByHP(player, opponent);
			if (result.HasResult)
			{
				return result;
			}

			result = JudgeWinner_ByPieces(gameBoard, player, opponent);
			if (result.HasResult)
			{
				return result;
			}

			return JudgeWinner_Final(hasPlayerInitiative);
		}

		private ResultAndReason JudgeWinner_ByHP(IDeck player, IDeck opponent)
		{
			Debug.Log("[Battle] " + "HPによる判定" + "\n" + "player:" + player.CurrentHP + "\n" + "opponent:" + opponent.CurrentHP);
			// Equal HP is a tie at this stage and passes the decision on to the piece count.
			if (player.CurrentHP == opponent.CurrentHP)
			{
				return default(ResultAndReason);
			}
			if (player.CurrentHP <= opponent.CurrentHP)
			{
				return new ResultAndReason{Result = BattleResult.LOSE, Reason = BattleEndReason.HP_DIFF};
			}
			return new ResultAndReason{Result = BattleResult.WIN, Reason = BattleEndReason.HP_DIFF};
		}

		private ResultAndReason JudgeWinner_ByPieces(IBoard gameBoard, IDeck player, IDeck opponent)
		{
			int pieces_player = 0, pieces_opponent = 0, total = 0;
			// Every filled cell adds to total, but only cells of the player or opponent region add
			// to their tallies; cells of any other region count toward total alone.
			gameBoard.FilledCells.ToList()
				.ForEach(cell =>
			         {
				total++;
				if (cell.Region == player.Region)
				{
					pieces_player ++;
				}
				else if (cell.Region == opponent.Region)
				{
					pieces_opponent ++;
				}
			});
			Debug.Log("[Battle] " + "駒による判定 " + "<<total:" + total + ">>" + "\n" + "player:" + pieces_player + "\n" + "opponent:" + pieces_opponent);

			if (pieces_player == pieces_opponent)
			{
				return default(ResultAndReason);
			}
			else if (pieces_player > pieces_opponent)
			{
				return new ResultAndReason{ Result = BattleResult.WIN, Reason = BattleEndReason.PIECES_DIFF};
			}
			else
			{
				return new ResultAndReason{ Result = BattleResult.LOSE, Reason = BattleEndReason.PIECES_DIFF};
			}
		}

		/// <summary>
		/// Last tie-break. For example, equal HP and 20 pieces each, with the player holding the
		/// initiative, gives the player WIN.
		/// </summary>
		private ResultAndReason JudgeWinner_Final(bool hasPlayerInitiative)
		{
			if (hasPlayerInitiative)
			{
				return new ResultAndReason{ Result = BattleResult.WIN, Reason = BattleEndReason.HAS_INITIATIVE};
			}
			else
			{
				return new ResultAndReason{ Result = BattleResult.LOSE, Reason = BattleEndReason.HAS_INITIATIVE};
			}
		}

		#region ダメージ計算
		public float CalcBaseAtk_WithoutCellBonus(ICard card)
		{
			return CalcLeaderBonus(card);
		}

		/// <summary>
		/// Applies the leader multiplier and then the cell multiplier, rounding after each step.
		/// ATK 40 on a cell of its own tribe gives 40, then 60; ATK 33 on an ALL cell gives 33 ×
		/// 1.3 = 42.9, which rounds to 43.
		/// </summary>
		public int CalcBaseAtk(ImmutableCardModel card, Tribe tribe_cell, bool debug)
		{
			Tribe tribe = card.Tribe;
			float bonus_card_addon = CalcLeaderBonus(card);

			var bonus_cell_addon = CalcTribeCellBonus(tribe, tribe_cell);

			int atk = Mathf.RoundToInt(card.ATK * bonus_card_addon);
			atk = Mathf.RoundToInt(atk * bonus_cell_addon);

			if (debug)
			{
				var atk_origin = card.ATK;

				Debug.Log(string.Format("tribe/atk: \t{0}/{1}\n\tleader: \t\t{2} (x{3})\n\ttribe_cell: \t{4} (x{5})\n\t----------------------\n\tBASE_ATK: \t\t{6}\n\t"
					, atk_origin, tribe
					, card.IsLeader, bonus_card_addon
					, tribe_cell, bonus_cell_addon
					, atk
					));
			}

			return atk;
		}
		#endregion

		#region tribe utils
		private float CalcLeaderBonus(ICard card)
		{
			return card.IsLeader ? Battle.LEADER_BONUS : Battle.NO_BONUS;
		}

		//バトルのマス属性ボーナスがあるかどうか
		public bool HasTribeCellBonus(Tribe tribe_card, Tribe tribe_cell)
		{
			// True for an ALL cell or a cell of the same tribe, and false whenever the card tribe
			// is UNKNOWN.
			return CalcTribeCellBonus(tribe_card, tribe_cell) > NO_BONUS;
		}

		private float CalcTribeCellBonus(Tribe tribe_card, Tribe tribe_cell)
		{
			// Because this check runs first, an UNKNOWN card tribe gets no bonus even on an ALL
			// cell.
			if (tribe_card == Tribe.UNKNOWN)
			{
				return NO_BONUS;
			}

			if (tribe_cell == Tribe.ALL)
			{
				return CHARA_BUFF_CELL_BONUS;
			}

			if (tribe_cell != tribe_card)
			{
				return NO_BONUS;
			}

			return TRIBE_CELL_BONUS;
		}
		#endregion

		#region 中断したPVP対戦情報の扱い

		/// <summary>
		/// 現在設定されている対戦No.を「中断したPVPバトルNo.」として保存します。
		/// </summary>
		public void SaveLastNoGameNo()
		{
			// Without a battle number nothing is written, and any number saved earlier is kept.
			if (string.IsNullOrEmpty(BattleNO))
			{
				Debug.LogError("pvpbattlenoを保存しようとしたがbattlenoがない");
				return;
			}
			UnityEngine.PlayerPrefs.SetString(Battle.LAST_PVP_NOGAME_KEY, BattleNO);
		}
		
		/// <summary>
		/// 中断したPVPバトルNo.が書き込まれているかどうかを調べます
		/// </summary>
		/// <param name="battleNo">確認するPVPバトルNo.</param>
		public static bool IsMatchLastNoGameNo(string battleNo)
		{
			// False when nothing was saved; otherwise true only for an exact string match with the
			// saved number.
			return UnityEngine.PlayerPrefs.HasKey(Battle.LAST_PVP_NOGAME_KEY) && UnityEngine.PlayerPrefs.GetString(Battle.LAST_PVP_NOGAME_KEY) == battleNo;
		}

		#endregion
    }
}
