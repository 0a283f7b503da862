/*
 * Builds one battle area (quest, event, colosseum or cup) from a server JSON node. The constructor
 * stores the area type first and then runs Parse. Parse reads the shared fields and branches on
 * the "type" string to get the id and name. It then hands the same node to the stage, class,
 * colosseum, cup and bonus parsers, and each of these does nothing unless its area kind applies.
 * All values are filled once during construction; later writers are subclasses through the
 * protected setters and callers through the public ones.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;
    using System;
    using System.Collections.Generic;
    using UniLinq;
    using BraleZo.ReversiD;

    public class ImmutableBattleAreaModel : AppModel
    {
        /// <summary>
        /// Highest win count kept for a colosseum; ParseColosseum clamps larger server values to
        /// the same value, 0x270f (9999).
        /// </summary>
        private const int COLOSSEUM_MAX_DISPLAY_WIN_COUNT = 0x270f;
        private const string TYPE_NAME_COLOSSEUM = "colosseum";
        /// <summary>
        /// Stages in server order, created by ParseStages and exposed through StageCount and the
        /// indexer; never null after construction.
        /// </summary>
        private List<ImmutableBattleStageModel> mStages;
        private const string TYPE_NAME_CUP = "cup";

        /// <summary>
        /// AreaType must be set before Parse, because IsEvent reads it and IsEvent gates the event,
        /// class and bonus parsing.
        /// </summary>
        public ImmutableBattleAreaModel(BattleAreaType areaType, JSONNode node)
        {
            this.AreaType = areaType;
            this.Parse(node);
        }

        /// <summary>
        /// Writes "type" = "cup" and the lower-case name of EventBattleType.CP into the caller's
        /// node, then builds an EVENT area from it. Parse therefore takes the cup branch and,
        /// because IsEvent holds, reads event_type back from the written value. The passed node is
        /// changed in place.
        /// </summary>
        public static MutableBattleAreaModel CreateWithCupInfo(JSONNode node)
        {
            node["type"] = "cup";
            node["event_type"] = EventBattleType.CP.ToString().ToLower();
            return new MutableBattleAreaModel(BattleAreaType.EVENT, node);
        }

        private void Parse(JSONNode node)
        {
            // A missing "type" yields an empty string, which falls into the default branch and
            // reads area_id and area_name. Only "colosseum" or "cup" set IsColosseum or IsCup, so
            // at most one of them is true after parsing.
            string typeName = ParseJSONValue<string>(node, "type", string.Empty);
            switch (typeName)
            {
                case TYPE_NAME_COLOSSEUM:
                    this.IsColosseum = true;
                    this.Id = ParseJSONValue<string>(node, "colosseum_id", string.Empty);
                    this.Name = ParseJSONValue<string>(node, "colosseum_name", string.Empty);
                    break;

                case TYPE_NAME_CUP:
                    this.IsCup = true;
                    this.Id = ParseJSONValue<string>(node, "cup_id", string.Empty);
                    this.Name = ParseJSONValue<string>(node, "cup_name", string.Empty);
                    break;

                default:
                    this.Id = ParseJSONValue<string>(node, "area_id", string.Empty);
                    this.Name = ParseJSONValue<string>(node, "area_name", string.Empty);
                    break;
            }
            // Flag is read before ParseColosseum runs, because ParseRewards may overwrite it with
            // CLEARED.
            this.Flag = ParseEnum<BattleFlag>(node, "flag", BattleFlag.UNKNOWN);
            this.No = ParseJSONValue<int>(node, "area_no", 0);
            // Odd area numbers get ENV_DNA and the rest get ENV_RNA: No 3 gives DNA and the
            // default 0 gives RNA. Because C# % keeps the sign, -1 also gives RNA.
            this.Env = ((this.No % 2) == 1) ? Env.ENV_DNA : Env.ENV_RNA;
            this.FromTime = ParseJSONValue<double>(node, "from_time", 0.0);
            this.ToTime = ParseJSONValue<double>(node, "to_time", 0.0);
            this.MaxStageCount = ParseJSONValue<int>(node, "stage_count", 0);
            // Only EVENT areas read is_pvp and event_type; other areas keep false and the default
            // EventType value.
            if (this.IsEvent)
            {
                this.IsPvPEvent = ParseJSONValue<bool>(node, "is_pvp", false);
                this.EventType = ParseEnum<EventBattleType>(node, "event_type", EventBattleType.UNKNOWN);
            }
            // ParseStages must follow the No and Env assignments because every stage is built with
            // them, and ParseColosseum needs the Id set in the switch above.
            this.ParseStages(node);
            this.ParseNeedClass(node);
            this.ParseColosseum(node);
            this.ParseCup(node);
            this.PraseBonusList(node);
            // The optional extra object supplies sound names; without it these five strings stay
            // null rather than empty.
            if (AppModel.ValidateJSONValue(node, "extra"))
            {
                this.EventPageBgm = ParseJSONValue<string>(node["extra"], "event_page_bgm", string.Empty);
                this.BattleBgm = ParseJSONValue<string>(node["extra"], "battle_bgm", string.Empty);
                this.WinBgm = ParseJSONValue<string>(node["extra"], "win_bgm", string.Empty);
                this.LoseBgm = ParseJSONValue<string>(node["extra"], "lose_bgm", string.Empty);
                this.StageSelectClick = ParseJSONValue<string>(node["extra"], "stage_select_click", string.Empty);
            }
        }

        private void ParseColosseum(JSONNode node)
        {
            if (this.IsColosseum)
            {
                // The short id is the second '-' separated piece: "a-12-b" gives "12", while an id
                // with no '-', such as "abc", is kept whole.
                string[] strArray = this.Id.Split(new char[] { '-' });
                this.ColosseumShortId = (strArray.Length < 2) ? this.Id : strArray[1];
                this.TargetCupId = ParseJSONValue<string>(node, "target_cup_id", null);
                // A colosseum counts as a cup colosseum only when target_cup_id is present and
                // non-empty; the null default makes a missing key false.
                this.IsCupColosseum = !string.IsNullOrEmpty(this.TargetCupId);
                this.DefaultColosseumStamina = ParseJSONValue<int>(node, "stamina", 0);
                this.WinCount = ParseJSONValue<int>(node, "win_cnt", 0);
                // Server values above the cap are clamped, e.g. 12000 becomes 9999. This happens
                // before ParseRewards, so the clear check there sees the clamped count.
                if (this.WinCount > 0x270f)
                {
                    this.WinCount = 0x270f;
                }
                this.PlayCount = ParseJSONValue<int>(node, "play_cnt", 0);
                this.DescriptionURL = ParseJSONValue<string>(node, "desc_url", string.Empty);
                this.MapTypeId = ParseJSONValue<string>(node, "map_type_id", null);
                // Extra keeps the raw node, separate from the sound names Parse reads out of the
                // same object.
                this.Extra = node["extra"];
                // Called after WinCount is set, since for colosseums ParseRewards compares
                // WinCount against the last reward.
                this.ParseRewards(node);
            }
        }

        private void ParseCup(JSONNode node)
        {
            if (this.IsCup)
            {
                // Cups share the count, description and reward fields with colosseums but keep
                // their own stamina property. They also read the schedule, streak, ranking and
                // point values.
                this.DefaultCupStamina = ParseJSONValue<int>(node, "stamina", 0);
                this.WinCount = ParseJSONValue<int>(node, "win_cnt", 0);
                this.PlayCount = ParseJSONValue<int>(node, "play_cnt", 0);
                this.DescriptionURL = ParseJSONValue<string>(node, "desc_url", string.Empty);
                this.MapTypeId = ParseJSONValue<string>(node, "map_type_id", null);
                this.Extra = node["extra"];
                this.ParseRewards(node);
                this.PraseScheduleList(node);
                this.ContinuousWinCount = ParseJSONValue<long>(node, "continuous_win_cnt", 0L);
                this.RankingRecord = ParseJSONValue<int>(node, "ranking_record", 0);
                this.Ranking = ParseJSONValue<long>(node, "ranking", 0L);
                this.Point = ParseJSONValue<long>(node, "point", 0L);
                this.ParseRankingThreshold(node);
            }
        }

        private void ParseNeedClass(JSONNode node)
        {
            if (this.IsEvent)
            {
                this.NeedClassStar = ParseJSONValue<int>(node, "need_class_star", 0);
                this.NeedClassName = ParseJSONValue<string>(node, "need_class_name", string.Empty);
            }
        }

        private void ParseRankingThreshold(JSONNode node)
        {
            // A fresh list is assigned before the null check, so RankingThresholds is never null
            // once a cup has been parsed.
            this.RankingThresholds = new List<ImmutableRankingThresholdModel>();
            if (node != null)
            {
                // Each threshold starts one past the previous one's To, beginning at 1: if the
                // first item ends at 10, the second is built with from 11. The lambda changes the
                // captured from, which works because AddRange enumerates the lazy Select once, in
                // array order.
                long from = 1L;
                this.RankingThresholds.AddRange(node["ranking_threshold"].AsArray.Childs.Select<JSONNode, ImmutableRankingThresholdModel>(delegate (JSONNode item) {
                    ImmutableRankingThresholdModel model = new ImmutableRankingThresholdModel(from, item);
                    from = model.To + 1L;
                    return model;
                }));
            }
        }

        private void ParseRewards(JSONNode node)
        {
            // Rewards is replaced with a new list on each call, so it is empty, not null, when the
            // reward array has no items.
            JSONArray ary = node["reward"].AsArray;
            this.Rewards = new List<ImmutableRewardModel>();
            if (ary.Count != 0)
            {
                foreach (JSONNode rewardNode in ary)
                {
                    ImmutableRewardModel item = new ImmutableRewardModel(rewardNode);
                    this.Rewards.Add(item);
                }
                // For a colosseum the last reward's NeedWinCount marks completion. With a last
                // requirement of 10 and WinCount 12, Flag becomes CLEARED and overrides the server
                // flag; a requirement of 0 never clears.
                if (this.IsColosseum)
                {
                    int needWinCount = this.Rewards.Last<ImmutableRewardModel>().NeedWinCount;
                    if ((needWinCount != 0) && (this.WinCount >= needWinCount))
                    {
                        this.Flag = BattleFlag.CLEARED;
                    }
                }
            }
        }

        private void ParseStages(JSONNode node)
        {
            // The list is assigned even for a null node, which keeps StageCount and IsExistStage
            // usable.
            this.mStages = new List<ImmutableBattleStageModel>();
            if (node != null)
            {
                JSONArray array = node["stage"].AsArray;
                foreach (JSONNode stageNode in array)
                {
                    // Each stage receives this area's type, number and parity-based Env.
                    ImmutableBattleStageModel item = new ImmutableBattleStageModel(this.AreaType, this.No, this.Env, stageNode);
                    this.mStages.Add(item);
                }
            }
        }

        private void PraseBonusList(JSONNode node)
        {
            if ((node != null) && this.IsEvent)
            {
                // Only EVENT areas get a bonus list, built against the API clock time at parse;
                // other areas leave BonusList null.
                this.BonusList = new ImmutableBonusListModel(APIClock.Instance.Now, node["bonus"]);
            }
        }

        private void PraseScheduleList(JSONNode node)
        {
            if (this.IsCup)
            {
                // ScheduleList is built only for cups; when it is null, UpdateSchedule in the
                // subclass skips the area.
                this.ScheduleList = new ImmutableBattleScheduleListModel(node["schedule"]);
            }
        }

        /// <summary>
        /// Writes each listed property into one bracketed line; null values print as empty text,
        /// and slot 41 holds the literal word Item.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[ImmutableBattleAreaModel: IsPvPEvent={0}, Flag={1}, IsCleared={2}, Id={3}, No={4}, AreaType={5}, EventType={6}, IsDairyColosseum={7}, Name={8}, Env={9}, MaxStageCount={10}, StageCount={11}, IsExistStage={12}, FromTime={13}, ToTime={14}, IsQuest={15}, IsEvent={16}, IsColosseum={17}, IsCup={18}, IsCupColosseum={19}, ColosseumShortId={20}, TargetCupId={21}, Rewards={22}, DefaultColosseumStamina={23}, DefaultCupStamina={24}, WinCount={25}, PlayCount={26}, NeedClassStar={27}, NeedClassName={28}, DescriptionURL={29}, MapTypeId={30}, Extra={31}, BonusList={32}, ContinuousWinCount={33}, RankingThresholds={34}, RankingRecord={35}, Ranking={36}, Point={37}, CurrentSchedule={38}, DeckTypeInfo={39}, ScheduleList={40}, Item={41}, EventPageBgm={42}, BattleBgm={43}, WinBgm={44}, LoseBgm={45}, StageSelectClick={46}]", new object[] { this.IsPvPEvent, this.Flag, this.IsCleared, this.Id, this.No, this.AreaType, this.EventType, this.IsDairyColosseum, this.Name, this.Env, this.MaxStageCount, this.StageCount, this.IsExistStage, this.FromTime, this.ToTime, this.IsQuest, this.IsEvent, this.IsColosseum, this.IsCup, this.IsCupColosseum, this.ColosseumShortId, this.TargetCupId, this.Rewards, this.DefaultColosseumStamina, this.DefaultCupStamina, this.WinCount, this.PlayCount, this.NeedClassStar, this.NeedClassName, this.DescriptionURL, this.MapTypeId, this.Extra, this.BonusList, this.ContinuousWinCount, this.RankingThresholds, this.RankingRecord, this.Ranking, this.Point, this.CurrentSchedule, this.DeckTypeInfo, this.ScheduleList, 
                "Item", this.EventPageBgm, this.BattleBgm, this.WinBgm, this.LoseBgm, this.StageSelectClick });
        }

        public bool IsPvPEvent { get; private set; }

        public BattleFlag Flag { get; private set; }

        /// <summary>
        /// True only when Flag is CLEARED, which the server may send or ParseRewards may set for a
        /// colosseum.
        /// </summary>
        public bool IsCleared
        {
            get
            {
                return (this.Flag == BattleFlag.CLEARED);
            }
        }

        public string Id { get; private set; }

        public int No { get; private set; }

        public BattleAreaType AreaType { get; private set; }

        public EventBattleType EventType { get; private set; }

        /// <summary>
        /// True when EventType is CD; non-event areas never read event_type and keep the default
        /// EventType.
        /// </summary>
        public bool IsDairyColosseum
        {
            get
            {
                return (this.EventType == EventBattleType.CD);
            }
        }

        public string Name { get; private set; }

        public Env Env { get; private set; }

        /// <summary>
        /// The server's stage_count, which can differ from StageCount, the number of stage entries
        /// actually parsed.
        /// </summary>
        public int MaxStageCount { get; private set; }

        public int StageCount
        {
            get
            {
                return this.mStages.Count;
            }
        }

        public bool IsExistStage
        {
            get
            {
                return (this.StageCount > 0);
            }
        }

        /// <summary>
        /// FromTime and ToTime start from from_time and to_time, and MutableBattleAreaModel
        /// rewrites them from the schedule list.
        /// </summary>
        public double FromTime { get; protected set; }

        public double ToTime { get; protected set; }

        public bool IsQuest
        {
            get
            {
                return (this.AreaType == BattleAreaType.QUEST);
            }
        }

        public bool IsEvent
        {
            get
            {
                return (this.AreaType == BattleAreaType.EVENT);
            }
        }

        /// <summary>
        /// These flags come from the type string in Parse; their public setters let callers change
        /// them afterwards without re-running any parsing.
        /// </summary>
        public bool IsColosseum { get; set; }

        public bool IsCup { get; set; }

        public bool IsCupColosseum { get; set; }

        public string ColosseumShortId { get; set; }

        public string TargetCupId { get; set; }

        public List<ImmutableRewardModel> Rewards { get; private set; }

        public int DefaultColosseumStamina { get; set; }

        public int DefaultCupStamina { get; set; }

        public int WinCount { get; private set; }

        public int PlayCount { get; private set; }

        public int NeedClassStar { get; private set; }

        public string NeedClassName { get; private set; }

        public string DescriptionURL { get; private set; }

        public string MapTypeId { get; private set; }

        public JSONNode Extra { get; private set; }

        public ImmutableBonusListModel BonusList { get; protected set; }

        public long ContinuousWinCount { get; private set; }

        public List<ImmutableRankingThresholdModel> RankingThresholds { get; private set; }

        public int RankingRecord { get; private set; }

        public long Ranking { get; private set; }

        public long Point { get; private set; }

        /// <summary>
        /// This class never assigns CurrentSchedule; MutableBattleAreaModel.UpdateSchedule sets it
        /// from ScheduleList.
        /// </summary>
        public ImmutableBattleScheduleModel CurrentSchedule { get; protected set; }

        public DeckTypeInfoModel DeckTypeInfo { get; internal set; }

        public ImmutableBattleScheduleListModel ScheduleList { get; private set; }

        /// <summary>
        /// Returns the stage at the given position in server order; an index outside 0 to
        /// StageCount - 1 throws as List&lt;T&gt; does.
        /// </summary>
        public ImmutableBattleStageModel this[int index]
        {
            get
            {
                return this.mStages[index];
            }
        }

        public string EventPageBgm { get; protected set; }

        public string BattleBgm { get; protected set; }

        public string WinBgm { get; protected set; }

        public string LoseBgm { get; protected set; }

        public string StageSelectClick { get; protected set; }
    }
}
