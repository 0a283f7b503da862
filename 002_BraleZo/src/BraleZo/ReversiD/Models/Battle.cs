/*
 * Holds the state of one battle in a sequence: its number, its position in the sequence, the try
 * count, the result, the end reason, and HP and turn at the end. It also decides when a
 * Reversi-style match ends and who wins. UpdateBattleResult calls CheckEndOfGame, which checks HP
 * first, then whether either side can place a piece, then whether hands are empty, and otherwise
 * falls back to JudgeWinner's chain of HP, piece count and initiative. A WIN or LOSE is then
 * written through SetWinToPlayer or SetWinToOpponent. Start, NextBattle and Retry move the model
 * between battles, the ATK helpers scale a card's attack by the cell's tribe, and the last no-game
 * battle number is kept in PlayerPrefs.
 */
using BraleZo.ReversiD.Common;

using Newtonsoft.Json;

using System;

using UniLinq;

using UnityEngine;


namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// Pairs an outcome with its reason. The JudgeWinner steps return new ResultAndReason() on a
    /// tie and use HasResult to decide whether to fall through to the next criterion.
    /// </summary>
    public struct ResultAndReason
    {
        public BattleResult Result { get; set; }
        public BattleEndReason Reason { get; set; }
        public bool HasResult { get { return (Result != BattleResult.UNKNOWN); } }
    }

    /// <summary>
    /// battleIDは、pvpの互換性確保のためintだが、実質1~3しか使わない。4以降も考慮して作る必要はない。
    /// </summary>
    /// <remarks>setterはprivateだが、ReconstructStateWorker外からモデルを変更しようとしないこと</remarks>
    public class Battle
    {
        /// <summary>
        /// CalcTribeCellBonus applies CHARA_BUFF_CELL_BONUS on a Tribe.ALL cell and
        /// TRIBE_CELL_BONUS on a cell whose tribe matches the card.
        /// </summary>
        public static readonly float CHARA_BUFF_CELL_BONUS = 1.3f;
        public static readonly float TRIBE_CELL_BONUS = 1.5f;
        public static readonly float FLIP_BONUS = 1.2f;

        private const float NO_BONUS = 1.0f;
        private const float TRIBE_ADVANTAGE = 1.2f;
        private const float TRIBE_DISADVANTAGE = 0.8f;
        private const float LEADER_BONUS = 1.0f;
        public static readonly string DefaultStageID = "Scene1-1Hvn";
        public static readonly string DefaultBoardID = "0";

        /// <summary>
        /// PlayerPrefs key under which SaveLastNoGameNo stores a battle number and against which
        /// IsMatchLastNoGameNo compares.
        /// </summary>
        public static readonly string LAST_PVP_NOGAME_KEY = "last_pvp_nogame_display";

        /// <summary>
        /// A fresh model starts at battle 1, first try, with Result and Reason UNKNOWN and no
        /// error. BattleNO stays null, so IsStarted is false until Start is called.
        /// </summary>
        public Battle() {
            BattleID = 1;
            TryCount = 1;
            ResetResult();
            Error = null;
        }

        /// <summary>
        /// Newtonsoft.Json uses this when deserializing, matching parameters to JSON properties by
        /// name. Error is ignored by JSON, so a restored battle has no error and IsInvalidBattle is
        /// false.
        /// </summary>
        [JsonConstructor]
        public Battle(string battleNO, int battleID, int tryCount,
            BattleResult result, BattleEndReason reason, bool isFirstPlay, bool haveChanceFirstPlayReward,
            int battleEndHP_Player, int battleEndHP_Opponent, int battleEndTurn, bool isRetryEnable)
        {
            BattleNO = battleNO;
            BattleID = battleID;
            TryCount = tryCount;
            Result = result;
            Reason = reason;
            IsFirstPlay = isFirstPlay;
            HaveChanceFirstPlayReward = haveChanceFirstPlayReward;
            BattleEndHP_Player = battleEndHP_Player;
            BattleEndHP_Opponent = battleEndHP_Opponent;
            BattleEndTurn = battleEndTurn;
            IsRetryEnable = isRetryEnable;
        }

        public override string ToString()
        {
            return string.Format("[Battle]\n" +
                "\t" + "BattleNO:{0},\n" +
                "\t" + "BattleID:{1},\n" +
                "\t" + "TryCount:{2},\n" +
                "\t" + "Result:{3},\n" +
                "\t" + "Reason:{4}\n" +
                "\t", BattleNO, BattleID, TryCount, Result, Reason);
        }

        #region getter/setter

        // --- 定常的な値 ---
        public string BattleNO { get; private set; }
        /// <summary>
        /// Counts battles in the sequence from 1 and is raised only by NextBattle.
        /// </summary>
        public int BattleID { get; private set; }
        /// <summary>
        /// Counts attempts at the current battle from 1; Retry raises it and NextBattle sets it
        /// back to 1.
        /// </summary>
        public int TryCount { get; private set; }

        // --- 勝敗情報 ---
        public BattleResult Result { get; private set; }
        public BattleEndReason Reason { get; private set; }

        public bool IsFirstPlay { get; private set; }
        public bool HaveChanceFirstPlayReward { get; private set; }
        public bool IsRetryEnable { get; private set; }

        // --- 戦闘終了時情報 ---
        public int BattleEndHP_Player { get; private set; }
        /// <summary>
        /// Both end HP values are written through SetBattleEnd, which clamps them to zero or more.
        /// </summary>
        public int BattleEndHP_Opponent { get; private set; }
        public int BattleEndTurn { get; private set; }

        // --- error情報 ---
        [JsonIgnore]
        public bool IsInvalidBattle
        {
            get
            {
                return Error != null;
            }
        }
        [JsonIgnore]
        public Exception Error {get; set;}

        /// <summary>
        /// 戦闘情報が初期化されているか。特にPVP用。
        /// </summary>
        [JsonIgnore]
        public bool IsStarted { get { return !string.IsNullOrEmpty(BattleNO); } }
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
        /// True only on the first try of the second or later battle. BattleID 2 with TryCount 1
        /// gives true; BattleID 1, or any TryCount of 2 or more, gives false.
        /// </summary>
        [JsonIgnore]
        public bool ReqRecoverHP { get { return BattleID != 1 && TryCount == 1; } }
        #endregion

        /// <summary>
        /// BRollbackCheck用のargs作成用
        /// </summary>
        /// <returns>戦闘情報をすべて保持している新規オブジェクト</returns>
        public Battle Clone()
        {
            // Builds through the default constructor, then copies the properties listed below.
            // Error is not copied, so the clone's IsInvalidBattle is false.
            var cloned = new Battle();
            cloned.BattleNO = BattleNO;
            cloned.BattleID = BattleID;
            cloned.TryCount = TryCount;
            cloned.Result = Result;
            cloned.Reason = Reason;
            cloned.IsFirstPlay = IsFirstPlay;
            cloned.HaveChanceFirstPlayReward = HaveChanceFirstPlayReward;
            cloned.BattleEndHP_Player = BattleEndHP_Player;
            cloned.BattleEndHP_Opponent = BattleEndHP_Opponent;
            cloned.BattleEndTurn = BattleEndTurn;
            return cloned;
        }

        // ==================== modify ====================

        /// <summary>
        /// 主にPVP等、BattleNoを指定して戦闘を開始したいときに使用
        /// </summary>
        /// <param name="battleNO"></param>
        /// <exception cref="Exception">NoGameCheck実施済（ReconstructStateWorker.HasFinalGameData is true）の場合</exception>
        internal void Start(string battleNO, bool isFirstPlay, bool haveChanceFirstPlayReward, bool isRetryEnable)
        {
            // A non-empty BattleNO means Start already ran. NextBattle and Retry never clear
            // BattleNO, so a second Start on the same instance throws. A null or empty battleNO
            // leaves IsStarted false, so Start may be called again.
            if (IsStarted) throw new Exception("Battle's already started.");

            BattleNO = battleNO;
            IsFirstPlay = isFirstPlay;
            HaveChanceFirstPlayReward = haveChanceFirstPlayReward;
            IsRetryEnable = isRetryEnable;
        }

        /// <summary>
        /// 主にPVE等、"BattleNoを指定しない"戦闘を開始したいときに使用
        /// </summary>
        /// <param name="battleNO"></param>
        /// <exception cref="Exception">NoGameCheck実施済（ReconstructStateWorker.HasFinalGameData is true）の場合</exception>
        internal void Start(string battleNO)
        {
            // Same guard as the four-argument Start; the first-play and retry flags keep their
            // current values.
            if (IsStarted) throw new Exception("Battle's already started.");

            BattleNO = battleNO;
        }
        
        internal void NextBattle()
        {
            // Moves to the next battle and resets Result and Reason to UNKNOWN. BattleNO and the
            // recorded end HP and turn are kept.
            BattleID++;
            TryCount = 1;
            ResetResult();
            Debug.Log(string.Format("[Battle] NextBattle:{0}", BattleID));
        }

        internal void Retry()
        {
            // Stays on the same BattleID; only the try count grows and the result is cleared.
            TryCount++;
            ResetResult();
        }

        private void ResetResult()
        {
            SetResult(BattleResult.UNKNOWN);
            this.Reason = BattleEndReason.UNKNOWN;
        }

        private void SetWinToPlayer(int battleTotal, BattleEndReason reason, int hpRemain_player, int hpRemain_opponent, int turn)
        {
            // CLEAR only outside PvP and on the last battle. With battleTotal 3, BattleID 3 gives
            // CLEAR and BattleID 2 gives WIN; in PvP the result is WIN on any battle.
            SetResult(ApplicationSettings.IsGameModePvP || BattleID != battleTotal ? BattleResult.WIN : BattleResult.CLEAR);
            SetBattleEnd(reason, hpRemain_player, hpRemain_opponent, turn);
        }

        private void SetWinToOpponent(BattleEndReason reason, int hpRemain_player, int hpRemain_opponent, int turn)
        {
            SetResult(BattleResult.LOSE);
            SetBattleEnd(reason, hpRemain_player, hpRemain_opponent, turn);
        }

        public void SetGiveUp(int hpRemain_player, int hpRemain_opponent, int turn)
        {
            // Writes GIVEUP as both result and reason. UpdateBattleResult never takes this path,
            // which handles only WIN and LOSE.
            SetResult(BattleResult.GIVEUP);
            SetBattleEnd(BattleEndReason.GIVEUP, hpRemain_player, hpRemain_opponent, turn);
        }

        private void SetBattleEnd(BattleEndReason reason, int hpRemain_player, int hpRemain_opponent, int turn)
        {
            Reason = reason;

            // エラーにならないように0以下にはしない
            BattleEndHP_Player = Mathf.Max(0, hpRemain_player);
            // Negative remaining HP is stored as zero, e.g. -7 becomes 0.
            BattleEndHP_Opponent = Mathf.Max(0, hpRemain_opponent);
            BattleEndTurn = turn;
        }
        public void RevertGiveUp()
        {
            // Only Result returns to UNKNOWN, so HasResult becomes false. Reason stays GIVEUP and
            // the recorded HP and turn are kept.
            SetResult(BattleResult.UNKNOWN);
        }

        public void SetResult(BattleResult result)
        {
            Result = result;
        }

        /// <summary>
        /// HPがなくなるか、両名の手駒がなくなるか、セルがすべてfillしている場合、対戦を終了する
        /// </summary>
        /// <returns>対戦終了の場合true</returns>
        public bool UpdateBattleResult(IBoard gameBoard, IDeck player, IDeck opponent,
            int turn, int battleTotal, bool hasPlayerInitiative)
        {
            // Only WIN and LOSE end the battle and record the two current HP values and the turn.
            // Any other result falls through to return false, leaving the model unchanged.
            var result = CheckEndOfGame(gameBoard, player, opponent, hasPlayerInitiative);
            switch ( result.Result )
            {
                case BattleResult.LOSE:
                    SetWinToOpponent(result.Reason, player.CurrentHP, opponent.CurrentHP, turn);
                    return true;
                case BattleResult.WIN:
                    SetWinToPlayer(battleTotal, result.Reason, player.CurrentHP, opponent.CurrentHP, turn);
                    return true;
            }

            return false; // 続行
        }

        public ResultAndReason CheckEndOfGame(IBoard gameBoard, IDeck player, IDeck opponent, bool hasPlayerInitiative)
        {
            #region insufficient HP
            // HPがゼロになっていないかを最優先にジャッジする
            if (player.CurrentHP <= 0) {
                // The player is checked before the opponent, so when both HPs are zero or less the
                // player loses.
                return new ResultAndReason() {Result = BattleResult.LOSE, Reason = BattleEndReason.EMPTY_HP};
            }
            if (opponent.CurrentHP <= 0) {
                return new ResultAndReason() {Result = BattleResult.WIN, Reason = BattleEndReason.EMPTY_HP};
            }
            #endregion

            // それぞれが置くことができるか
            bool playerCanPut = gameBoard.HasPuttableCell(player.Region);
            bool opponentCanPut = gameBoard.HasPuttableCell(opponent.Region);

            #region insufficient Puttable Cell
            // 両名が置ける場所がなければ対戦は終了する
            if (false == playerCanPut && false == opponentCanPut) {
                // 全マス独占してたら勝てる
                if (gameBoard.CompleteOccupation(player.Region)) {
                    // Both sides are blocked. A board held entirely by one region decides the
                    // match at once; otherwise JudgeWinner compares HP, then pieces, then
                    // initiative.
                    return new ResultAndReason() {Result = BattleResult.WIN, Reason = BattleEndReason.COMPLETE_OCCUPATION};
                }
                // 全マス独占されてたら負け
                if (gameBoard.CompleteOccupation(opponent.Region)) {
                    return new ResultAndReason() {Result = BattleResult.LOSE, Reason = BattleEndReason.COMPLETE_OCCUPATION};
                }

                // エラーで結果が分かれたなどの場合
                return JudgeWinner(gameBoard, player, opponent, hasPlayerInitiative);
            }
            #endregion

            #region insufficient Hand
            // 正常な手順では置けない状態でいるかどうか
            bool isInsufficientHand =
                ( false == opponentCanPut && player.IsEmpty ) ||   // 相手が置くことができず、自分も置く手駒がない
                ( false == playerCanPut && opponent.IsEmpty );     // 自分が置くことができず、相手も置く手駒がない

            // 手駒がない場合対戦は終了する
            if (isInsufficientHand) {
                // Reached when one side has no cell to place on while the other has an empty hand,
                // e.g. the opponent is blocked and the player has no pieces left. The winner is
                // then judged the same way as when both are blocked.
                return JudgeWinner(gameBoard, player, opponent, hasPlayerInitiative);
            }
            #endregion

            // Nothing ends the match. UpdateBattleResult returns false for this value and play
            // continues.
            return new ResultAndReason();
        }

        /// <summary>
        /// 勝者を判定する
        /// 0.HPの大小
        /// 1.駒の数の大小
        /// 2.先行の有無
        /// </summary>
        private ResultAndReason JudgeWinner(IBoard gameBoard,IDeck player, IDeck opponent, bool hasPlayerInitiative)
        {
            // 0
            var judged = JudgeWinner_ByHP(player, opponent);
            // A tie returns new ResultAndReason(), so HasResult is false and the pieces criterion
            // decides next.
            if (judged.HasResult) {
                return judged;
            }

            // 1
            judged = JudgeWinner_ByPieces(gameBoard, player, opponent);
            if (judged.HasResult) {
                return judged;
            }

            // 2
            return JudgeWinner_Final(hasPlayerInitiative);
        }

        private ResultAndReason JudgeWinner_ByHP(IDeck player, IDeck opponent)
        {
            Debug.Log(string.Format("[Battle] HPによる判定\nplayer:{0}\nopponent:{1}", player.CurrentHP, opponent.CurrentHP));

            // 上記で0以下はない
            if (player.CurrentHP == opponent.CurrentHP) {
                // Equal HP, e.g. 30 against 30, gives no result and passes the decision to the
                // piece count.
                return new ResultAndReason();
            }
            // player Win、but not CLEAR
            else if (player.CurrentHP > opponent.CurrentHP){
                return new ResultAndReason() {Result = BattleResult.WIN, Reason = BattleEndReason.HP_DIFF};
            }
            // player Lose
            else {
                return new ResultAndReason() {Result = BattleResult.LOSE, Reason = BattleEndReason.HP_DIFF};
            }
        }

        private ResultAndReason JudgeWinner_ByPieces(IBoard gameBoard,IDeck player, IDeck opponent)
        {
            int pieces_player = 0;
            int pieces_opponent = 0;
            int total = 0;
            // Every filled cell counts toward total, but only cells of the player's or opponent's
            // region are compared. Cells of any other region affect only the logged total.
            gameBoard.FilledCells.ToList().ForEach(cell =>
            {
                total++;
                if (cell.Region == player.Region) {
                    pieces_player++;
                }
                else if(cell.Region == opponent.Region) {
                    pieces_opponent++;
                }
            });

            Debug.Log(string.Format("[Battle] 駒による判定 <<total:{0}>>\nplayer:{1}\nopponent:{2}", total, pieces_player, pieces_opponent));

            // E.g. 20 player cells against 18 gives WIN with PIECES_DIFF; 18 against 18 falls
            // through to initiative.
            if (pieces_player == pieces_opponent) {
                return new ResultAndReason();
            }
            else if (pieces_player > pieces_opponent) {
                return new ResultAndReason(){Result = BattleResult.WIN, Reason = BattleEndReason.PIECES_DIFF};
            }
            else {
                return new ResultAndReason(){Result = BattleResult.LOSE, Reason = BattleEndReason.PIECES_DIFF};
            }
        }

        /// <summary>
        /// Reached only after HP and piece count both tie; the side holding the initiative wins.
        /// </summary>
        private ResultAndReason JudgeWinner_Final(bool hasPlayerInitiative)
        {
            // 上記で同点はない
            return hasPlayerInitiative
                ? new ResultAndReason(){Result = BattleResult.WIN, Reason = BattleEndReason.HAS_INITIATIVE}
                : new ResultAndReason(){Result = BattleResult.LOSE, Reason = BattleEndReason.HAS_INITIATIVE};
        }

        public float CalcBaseAtk_WithoutCellBonus(ICard card)
        {
            float leaderBonus = CalcLeaderBonus(card);
            return leaderBonus;
        }

        /// <summary>
        /// Rounds twice: ATK times the leader bonus, then that result times the cell bonus. ATK 100
        /// on a same-tribe cell gives 100, then 150. ATK 101 on a Tribe.ALL cell gives 101, then
        /// 131.3 rounded to 131.
        /// </summary>
        public int CalcBaseAtk(ImmutableCardModel card, Tribe tribe_cell, bool debug)
        {
            var tribe_card = card.Tribe;

            // 素の値
            var base_atk = card.ATK;

            // オーラ等ではない、どこに置いても固定ボーナスのあるもの
            float leaderBonus = CalcLeaderBonus(card);
            float tribeCellBonus = CalcTribeCellBonus(tribe_card, tribe_cell);

            int calcATK = Mathf.RoundToInt(base_atk * leaderBonus);
            calcATK = Mathf.RoundToInt(calcATK * tribeCellBonus);

            if (debug) {
                int card_atk = card.ATK;
                Debug.Log(string.Format(
                    "tribe/atk: \t{0}/{1}\n" + 
                    "\tleader: \t\t{2} (x{3})\n" + 
                    "\ttribe_cell: \t{4} (x{5})\n" + 
                    "\t----------------------\n" + 
                    "\tBASE_ATK: \t\t{6}\n" + 
                    "\t", card_atk, tribe_card, card.IsLeader, leaderBonus, tribe_cell, tribeCellBonus, calcATK));
            }
            return calcATK;
        }

        private float CalcLeaderBonus(ICard card)
        {
            // Leaderは受けるダメージは減るが、適正部隊を置いても増えることはない
            return card.IsLeader ? 1.0f : 1.0f;
        }

        public bool HasTribeCellBonus(Tribe tribe_card, Tribe tribe_cell)
        {
            // True when the card gets 1.3 or 1.5, that is, its tribe is not NONE and the cell is
            // ALL or the same tribe.
            return 1.0f < CalcTribeCellBonus(tribe_card, tribe_cell);
        }

        private float CalcTribeCellBonus(Tribe tribe_card, Tribe tribe_cell)
        {
            // A Tribe.NONE card gets 1.0 even on an ALL cell. ALL is tested before the tribe
            // match, so an ALL cell always gives 1.3 to any other card.
            if ( Tribe.NONE == tribe_card ) return 1.0f;

            return Tribe.ALL == tribe_cell
                ? CHARA_BUFF_CELL_BONUS
                : (tribe_cell == tribe_card ? TRIBE_CELL_BONUS : 1.0f);
        }

        public void SaveLastNoGameNo()
        {
            // Without a battle number nothing is written and an error is logged, so any number
            // stored earlier stays in place.
            if (string.IsNullOrEmpty(BattleNO)) {
                Debug.LogError("pvpbattlenoを保存しようとしたがbattlenoがない");
                return;
            }

            PlayerPrefs.SetString(LAST_PVP_NOGAME_KEY, BattleNO);
        }

        public static bool IsMatchLastNoGameNo(string battleNo)
        {
            // False when the key was never saved; otherwise an exact string comparison with the
            // stored number.
            return (PlayerPrefs.HasKey(LAST_PVP_NOGAME_KEY) &&
                PlayerPrefs.GetString(LAST_PVP_NOGAME_KEY) == battleNo);
        }
    }
}
