/*
 * Base model for one battle area, parsed from a server JSON node. It holds the id, name, flag,
 * stages, time window, bonuses, maps, entry rule and deck rule, plus many properties that only
 * event subclasses fill. The static Create looks at which id key the node carries and returns the
 * matching subclass. The protected constructor runs the virtual Parse, so the subclass override
 * already runs there. Time-dependent state is refreshed later: UpdateSchedule derives FromTime and
 * ToTime from the schedule list, and UpdateBonusListInSession rebuilds bonuses for the API clock's
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// エリアを管理するモデルの基底クラス
    /// </summary>
    public class BattleAreaModel : AppModel, IBattleArea
    {
        /// <summary>
        /// Holds the stages built by ParseStages. It is replaced with a fresh list on every Parse
        /// pass and read by StageCount and the indexer.
        /// </summary>
        List<ImmutableBattleStageModel> mStages;

        #region バトル中に利用するプロパティ

        /// <summary>
        /// ランキング型か
        /// </summary>
        public bool IsPvPEvent{get;protected set;}

        public BattleFlag Flag { get; protected set; }
        /// <summary>
        /// Only BattleFlag.CLEARED counts as cleared; every other flag value reads as not cleared.
        /// </summary>
        public bool IsCleared { get { return Flag == BattleFlag.CLEARED; } }
        /// <summary>
        /// API上に表示する文字列IDであり、エリア全体ではユニークにはならない。"A000001"のようなもの。
        /// </summary>
        public string Id { get; protected set; }
        /// <summary>
        /// Area number from area_no. It also decides Env, and it is passed to every stage.
        /// </summary>
        public int No { get; private set; }
        public Common.BattleAreaType AreaType { get; protected set; }
        public Common.EventBattleType EventType { get; protected set; }
        public bool IsDairyColosseum { get { return EventType == Common.EventBattleType.CD; } }
        public string Name { get; protected set; }
        public Common.Tribe AreaBossTribe { get; private set; }
        public Common.Env Env { get; private set; }
        /// <summary>
        /// Raw stage_count from the node. It can differ from StageCount, which is the number of
        /// stage entries actually parsed.
        /// </summary>
        public int MaxStageCount { get; private set; }
        public int StageCount { get { return mStages.Count; } }
        public bool IsExistStage { get { return StageCount > 0; } }
        /// <summary>
        /// Both times start from from_time and to_time, and UpdateSchedule may overwrite them.
        /// </summary>
        public double FromTime { get; protected set; }
        public double ToTime { get; protected set; }
        public bool IsQuest { get { return AreaType == Common.BattleAreaType.QUEST; } }
        public bool IsEvent { get { return AreaType == Common.BattleAreaType.EVENT; } }
        public BattleEventAreaType EventAreaType { get; protected set; }

        /// <summary>
        /// コロシアム大会版かどうか
        /// </summary>
        public bool IsCupColosseum { get; protected set; }

        /// <summary>
        /// コロシアムの一意のID
        /// </summary>
        public string ColosseumShortId { get; protected set; }

        /// <summary>
        /// コロシアム大会の大会IDを取得する
        /// </summary>
        public string TargetCupId{ get; protected set; }

        /// <summary>
        /// 報酬リスト。イベント用。
        /// </summary>
        public List<ImmutableRewardModel> Rewards { get; protected set; }
        public int DefaultStamina { get; protected set; }
        public int WinCount { get; protected set; }
        public int PlayCount { get; protected set; }
        public string DescriptionURL { get; protected set; }
        public string MapTypeId { get; protected set; }
        /// <summary>
        /// シビリゼーション用のプロパティ。基本的には使わないほうがいい。
        /// </summary>
        public JSONNode Extra { get; protected set; }
        /// <summary>
        /// ボーナスリスト
        /// </summary>
        public ImmutableBonusListModel BonusList { get; protected set; }

        /// <summary>
        /// 連勝数
        /// </summary>
        public long ContinuousWinCount { get; protected set; }

        public List<ImmutableRankingThresholdModel> RankingThresholds { get; protected set; }

        /// <summary>
        /// 自分が過去に出した最高ランキング報酬記録
        /// </summary>
        public int RankingRecord { get; protected set; }

        public long Ranking { get; protected set; }

        /// <summary>
        /// 自分のポイント
        /// </summary>
        public long Point { get; protected set; }

        /// <summary>
        /// 開催スケジュール：開催期間(UTC秒)
        /// </summary>
        public ImmutableBattleScheduleModel CurrentSchedule { get; protected set; }

        public DeckTypeInfoModel DeckTypeInfo { get; internal set; }

        /// <summary>
        /// 開催スケジュールの配列
        /// </summary>
        public ImmutableBattleScheduleListModel ScheduleList { get; protected set; }
        /// <summary>
        /// Indexes the parsed stages; an index outside 0 to StageCount - 1 throws, as List does.
        /// </summary>
        public ImmutableBattleStageModel this[int index] { get { return mStages[index]; } }

        #endregion バトル中に利用するプロパティ

        /// <summary>
        /// エリアに対応するイベントページBGM
        /// </summary>
        public string EventPageBgm { get; protected set; }

        /// <summary>
        /// エリアに対応するバトルBGM
        /// </summary>
        public string BattleBgm { get; protected set; }

        /// <summary>
        /// エリアに対応する勝利BGM
        /// </summary>
        public string WinBgm { get; protected set; }

        /// <summary>
        /// エリアに対応する敗北BGM
        /// </summary>
        public string LoseBgm { get; protected set; }

        /// <summary>
        /// ステージ選択時の効果音
        /// </summary>
        public string StageSelectClick { get; protected set; }

        /// <summary>
        /// バトル用のマップリスト取得する
        /// </summary>
        public JSONArray MapList { get; private set; }

        /// <summary>
        /// デッキレギュレーション
        /// </summary>
        public string Regulation { get; protected set; }

        /// <summary>
        /// エントリー条件
        /// </summary>
        public ImmutableEntryRuleModel EntryRule { get; private set; }

        /// <summary>
        /// デッキレギュレーションを公開
        /// </summary>
        public IDeckRule DeckRule { get { return DeckRuleModel; } }

        /// <summary>
        /// Created anew on every Parse pass, so subclasses must set team-specific targets after
        /// calling base.Parse.
        /// </summary>
        public DeckRuleModel DeckRuleModel { get; protected set; }

        /// <summary>
        /// バナーID
        /// </summary>
        public string BannerId { get; protected set; }

        public int Num { get; protected set; }

        /// <summary>
        /// ボーナスリストの初期化
        /// </summary>
        /// <param name="bonusList"></param>
        public void SetBonusList(ImmutableBonusListModel bonusList)
        {
            BonusList = bonusList;
        }

        /// <summary>
        /// 時刻変更にともない、エリア情報を更新します
        /// </summary>
        public void UpdateAll()
        {
            // Call this after the clock changes. BonusList must already exist; Parse builds it.
            UpdateBonusListInSession();
            UpdateSchedule();
        }

        /// <summary>
        /// 現在の時刻でのBonus有効状況を更新
        /// </summary>
        public void UpdateBonusListInSession()
        {
            // Rebuilds bonus activity for the API clock's current time. BonusList is dereferenced
            // here, so it must not be null.
            this.BonusList = this.BonusList.CreateNewList(APIClock.Instance.Now);
        }

        /// <summary>
        /// 現在の時刻でのスケジュールを更新
        /// </summary>
        public void UpdateSchedule()
        {
            // Areas with no schedule list, such as quest areas, keep the from_time and to_time
            // parsed from the node.
            if (ScheduleList == null)
            {
                return;
            }

            CurrentSchedule = ScheduleList.GetNow();
            if (CurrentSchedule != null)
            {
                // During TRUCE or BATTLE terms, the window covers the whole battle period, not
                // just the current term. For example, battle terms 100-200 and 300-400 give
                // 100-400, even during the truce between them.
                if (CurrentSchedule.Term == BattleScheduleTerm.TRUCE || CurrentSchedule.Term == BattleScheduleTerm.BATTLE)
                {
                    var first = ScheduleList.GetFirstBattleTerm();
                    var last = ScheduleList.GetLastBattleTerm();
                    FromTime = first.FromTime;
                    ToTime = last.ToTime;
                }
                else
                {
                    FromTime = CurrentSchedule.FromTime;
                    ToTime = CurrentSchedule.ToTime;
                }
            }
            else if (ScheduleList.Count > 0)
            {
                // A schedule with terms but none covering the current time sets both times to
                // zero. An empty list leaves them unchanged.
                ToTime = 0;
                FromTime = 0;
            }
        }

        protected BattleAreaModel(SimpleJSON.JSONNode node)
        {
            // The first Parse pass, which may run a subclass override, sees UNKNOWN. Subclass
            // constructors assign their own type afterwards and parse again.
            AreaType = Common.BattleAreaType.UNKNOWN; //これでも派生クラスで上書くため問題なし
            Parse(node);
        }

        /// <summary>
        /// Picks the subclass by the first id key present, checked in the order area_id, cup_id,
        /// bwmatch_id, colosseum_id. A node with both area_id and cup_id becomes an event or quest
        /// area. If no key is present, it logs an error and returns null.
        /// </summary>
        public static BattleAreaModel Create(JSONNode node)
        {
            string objectId = null;

            objectId = ParseJSONValue(node, "area_id", (string)null);
            if (objectId != null)
            {
                string eventType = ParseJSONValue(node, "event_type", (string)null);
                //イベントエリアにしか存在しないid
                if (eventType != null)
                {
                    return new EventAreaModel(node);
                }
                //イベントエリアにもクエストエリアにも存在しうるid
                else
                {
                    return new QuestAreaModel(node);
                }
            }

            objectId = ParseJSONValue(node, "cup_id", (string)null);
            if (objectId != null)
            {
                return new CupAreaModel(node);
            }

            objectId = ParseJSONValue(node, "bwmatch_id", (string)null);
            if (objectId != null)
            {
                return new BWMatchAreaModel(node);
            }

            objectId = ParseJSONValue(node, "colosseum_id", (string)null);
            if (objectId != null)
            {
                return new ColosseumAreaModel(node);
            }

            //ここに入ったら終わってます
            Debug.LogErrorFormat("BattleAreaがどれにも該当しませんでした");
            return null;
        }

        protected virtual void Parse(JSONNode node)
        {
            Id = ParseJSONValue(node, "area_id", string.Empty);
            Name = ParseJSONValue(node, "area_name", string.Empty );
            if (ValidateJSONValue(node, "area_boss_element"))
            {
                // Set only when the key passes validation; otherwise the tribe keeps its default.
                // The integer is cast straight to the enum.
                AreaBossTribe = (Common.Tribe)node["area_boss_element"].AsInt;
            }
            Flag = ParseEnum<BattleFlag>(node, "flag");
            No = ParseJSONValue(node, "area_no", 0);
            // Odd area numbers give DAY and even ones, including the default 0, give NIGHT: area 3
            // is DAY, area 4 is NIGHT. A negative odd number gives -1 from % and so falls to
            // NIGHT.
            Env = (No % 2) == 1 ? Common.Env.DAY : Common.Env.NIGHT;
            FromTime = ParseJSONValue(node, "from_time", 0.0);
            ToTime = ParseJSONValue(node, "to_time", 0.0);
            MaxStageCount = ParseJSONValue(node, "stage_count", 0);
            // Stages are parsed after No and Env because each stage receives them, along with the
            // AreaType current at this pass.
            ParseStages(node);
            // Bonus activity is evaluated at the API clock's time when parsing. A null node passes
            // a null bonus node.
            BonusList = new ImmutableBonusListModel(APIClock.Instance.Now, node != null ? node["bonus"] : null );
            MapList = node[ "map_list" ].AsArray;
            Regulation = ParseJSONValue(node, "regulation", string.Empty);

            EntryRule = new ImmutableEntryRuleModel( node );
            DeckRuleModel = new DeckRuleModel( node );
        }

        private void ParseStages(JSONNode node)
        {
            // The list is reset first, so a repeated Parse does not append duplicates and a null
            // node still yields an empty list.
            mStages = new List<ImmutableBattleStageModel>();
            if (node == null)
            {
                return;
            }
            JSONArray ary = node["stage"].AsArray;
            foreach (JSONNode inner in ary)
            {
                // AreaType is whatever it is during this pass. On the pass run from the base
                // constructor it is UNKNOWN, so only later passes build stages with the subclass's
                // type.
                ImmutableBattleStageModel stage = new ImmutableBattleStageModel(this.AreaType, No, Env, inner);
                mStages.Add(stage);
            }
        }
    }
}
