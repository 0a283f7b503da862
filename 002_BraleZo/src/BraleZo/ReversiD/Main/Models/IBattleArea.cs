using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IBattleArea
    {
        /// <summary> PVPイベント開催中かの判定 </summary>
        bool IsPvPEvent { get; }
        BattleFlag Flag { get; }
        bool IsCleared { get; }
        /// <summary>マップデータ の Id をそのまま返します。To be short ってのは Zaiahi_33 の Zaiahi_ のことです。</summary>
        string Id { get; }
        int No { get; }
        BattleAreaType AreaType { get; }
        EventBattleType EventType { get; }
        /// <summary> 互助会参照し「MapTypeIdがDairyColosseumであるか？」を教えてくれる </summary>
        bool IsDairyColosseum { get; }
        string Name { get; }
        /// <summary>Badge</summary>
        Tribe AreaBossTribe { get; }
        Env Env { get; }
        int MaxStageCount { get; }
        int StageCount { get; }
        bool IsExistStage { get; }
        /// <summary>
        /// FromTime and ToTime are doubles and must be compared in the same unit as the current
        /// time used elsewhere.
        /// </summary>
        double FromTime { get; }
        double ToTime { get; }
        bool IsQuest { get; }
        bool IsEvent { get; }
        BattleEventAreaType EventAreaType { get; }
        bool IsCupColosseum { get; }
        string ColosseumShortId { get; }
        string TargetCupId { get; }
        List<ImmutableRewardModel> Rewards { get; }
        int DefaultStamina { get; }
        int WinCount { get; }
        int PlayCount { get; }
        string DescriptionURL { get; }
        /// <summary>
        /// イベントマップのガイドの為の情報
        /// </summary>
        string MapTypeId { get; }
        /// <summary>
        /// ParameterUp、StaminaChange、ParamSetの値
        /// </summary>
        JSONNode Extra { get; }
        /// <summary>
        /// ダイアリーバトルの連勝に応じた特典の一覧
        /// </summary>
        ImmutableBonusListModel BonusList { get; }
        /// <summary>
        /// ダイアリーバトルの連勝数
        /// </summary>
        long ContinuousWinCount { get; }
        /// <summary>
        /// ランキング報酬合格判定未実施
        /// </summary>
        List<ImmutableRankingThresholdModel> RankingThresholds { get; }
        /// <summary>
        /// ランキング報酬合格できるランキング
        /// </summary>
        int RankingRecord { get; }
        /// <summary>
        /// ネットカフェ用
        /// </summary>
        long Ranking { get; }
        /// <summary>
        /// ネットカフェ用
        /// </summary>
        long Point { get; }
        /// <summary>
        /// ネットカフェ用
        /// </summary>
        ImmutableBattleScheduleModel CurrentSchedule { get; }
        /// <summary>
        /// ネットカフェ用
        /// </summary>
        DeckTypeInfoModel DeckTypeInfo { get; }
        /// <summary>
        /// ネットカフェ用
        /// </summary>
        ImmutableBattleScheduleListModel ScheduleList { get; }
        /// <summary>
        /// Indexes stages; StageCount and MaxStageCount give the counts to check before indexing.
        /// </summary>
        ImmutableBattleStageModel this[int index] { get; }
        /// <summary>
        /// EventPageでのBGM再生に使用される
        /// </summary>
        string EventPageBgm { get; }
        string BattleBgm { get; }
        string WinBgm { get; }
        string LoseBgm { get; }
        string StageSelectClick { get; }
        /// <summary>
        /// Raw JSON, so callers must read fields by key themselves.
        /// </summary>
        JSONArray MapList { get; }
        /// <summary>
        /// 現在のイベントページ開催中イベントのそのマップのルール
        /// CPイベントでのみ参照するようにして下さい
        /// </summary>
        string Regulation { get; }
        ImmutableEntryRuleModel EntryRule { get; }
        IDeckRule DeckRule { get; }
        /// <summary> ネットカフェ専用の文言表示に使用します </summary>
        string BannerId { get; }
        /// <summary> 開催期間のイベントバナーにてマップの表示順を制御するキー </summary>
        int Num { get; }
    }
}
