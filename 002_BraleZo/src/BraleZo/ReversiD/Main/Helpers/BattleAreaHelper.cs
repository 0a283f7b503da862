/*
 * Reads an IBattleArea to answer display and rule questions: whether it is open now, reward
 * progress and remaining wins, banner bundle ids and banner text, deck-editing windows, stamina
 * costs, cup titles and event BGM names. The class is static and keeps no state; most methods
 * return a neutral value (0, false, null or an empty string) on a null area instead of throwing.
 * Quests are decided by IsQuest. Cup and BW-match areas are decided by their schedule list or
 * current schedule term, and other areas by FromTime/ToTime. The reward methods share one rule: a
 * NeedWinCount of 0 is never counted as reached.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
  /// <summary>
  /// Area を解析するクラス
  /// </summary>
  public static class BattleAreaHelper
  {
    /// <summary>
    /// 開催中かのチェック
    /// </summary>
    public static bool IsInSessionNow(IBattleArea area)
    {
      if (area == null) return false;
      // Quests count as open at any time, before the event type or the clock is looked at.
      if (area.IsQuest) return true;

      // イベント系は、時間に関係なく開催しているかどうの判断する
      if (area.EventAreaType == BattleEventAreaType.CUP || area.EventAreaType == BattleEventAreaType.BWMATCH)
        return area.ScheduleList.GetNow() != null;

      // All other areas are open when APIClock judges the current time to lie between FromTime and
      // ToTime.
      return APIClock.Instance.IsInSession(area.FromTime, area.ToTime);
    }

    /// <summary>
    /// 表示用勝利数の取得
    /// </summary>
    public static int GetDisplayNeedWinCount(IBattleArea area, int rewardIndex)
    {
      if (area == null || rewardIndex < 0) return 0;

      if (area.Rewards == null) return 0;
      var rewardCount = area.Rewards.Count;
      if (rewardCount <= rewardIndex) return 0;

      var reward = area.Rewards[rewardIndex];
      // A nonzero NeedWinCount is shown as is, and a 0 is filled in from the previous reward only.
      // Example: counts [3, 0] at index 1 give 3 + 1 = 4, counts [0, 0] at index 1 give 0 + 1 = 1,
      // and a 0 at index 0 gives 1.
      if (reward.NeedWinCount != 0) return reward.NeedWinCount;

      if (rewardIndex == 0) return 1;
      return area.Rewards[rewardIndex - 1].NeedWinCount + 1;
    }

    /// <summary>
    /// 報酬の進捗度を調べる
    /// </summary>
    public static int GetProgressRewardIndex(IBattleArea area)
    {
      if (area == null) return 0;

      if (area.Rewards == null) return 0;
      var rewardCount = area.Rewards.Count;

      // Starts at Rewards.Count, so when no reward stops the loop the result is one past the last
      // index. The loop stops at the first reward with NeedWinCount 0 or above WinCount. Example:
      // counts [1, 3, 5] with WinCount 3 give 2, and with WinCount 5 give 3.
      int i = rewardCount;
      for (var j = 0; j < rewardCount; j++) {
        var reward = area.Rewards[j];
        if (reward.NeedWinCount == 0 || reward.NeedWinCount > area.WinCount) {
          i = j;
          break;
        }
      }
      return i;
    }

    // 全ての報酬を受け取っているかの判断
    public static bool IsAllRewardsReceived(IBattleArea area)
    {
      if (area == null) return false;

      if (area.Rewards == null || area.Rewards.Count == 0) return false;

      // Only the last reward is checked, and a 0 there always gives false. Example: a last count
      // of 10 with WinCount 10 gives true.
      var lastNeedWinCount = area.Rewards.Last().NeedWinCount;
      if (lastNeedWinCount == 0) return false;

      return lastNeedWinCount <= area.WinCount;
    }

    /// <summary>
    /// 次の報酬を貰うのに必要な勝利数を取得
    /// </summary>
    public static int RestNeedWonForProgressReward(IBattleArea area)
    {
      if (area == null) return 0;

      if (area.Rewards == null) return 0;
      // Takes the first unreached reward from GetProgressRewardIndex; an index past the end means
      // nothing remains, so the result is 0.
      var i = GetProgressRewardIndex(area);
      if (i >= area.Rewards.Count) return 0;

      // A NeedWinCount of 0 is reported as one win remaining. Otherwise, for example, NeedWinCount
      // 5 with WinCount 3 gives 2.
      if (area.Rewards[i].NeedWinCount == 0) return 1;

      return (area.Rewards[i].NeedWinCount - area.WinCount);
    }

    /// <summary>
    /// バナー用バンドルIDを取得
    /// </summary>
    public static string GetBannerBundleId(IBattleArea area)
    {
      if (area == null) return null;
      // The area Id is kept when none of the branches below match, such as a non-quest area of any
      // other event type.
      var bundleId = area.Id;

      // クエストの場合
      // `q`+`QuestId` をベースに判断する。例: `q1101`
      if (area.IsQuest) {
        bundleId = GetBannerBundleIdFromQuestArea(area);

        // コロッセオの場合
        // `BannerId`を使用して、判断する
        // BannerIdがない場合は、`ColosseumShortId` を使用する
      } else if (area.EventAreaType == BattleEventAreaType.COLOSSEUM) {
        bundleId = GetBannerBundleIdFromColosseumArea(area);

        // カップ戦の場合
        // `Area.Id` + _ + `BattleScheduleTerm` をベースに判断する。例: `4_battle`
      } else if (area.EventAreaType == BattleEventAreaType.CUP) {
        bundleId = GetBannerBundleIdByTerm(area);

      } else if (area.EventAreaType == BattleEventAreaType.BWMATCH) {
        // BW-match areas use the same Id_term form as cups.
        bundleId = GetBannerBundleIdByTerm(area);
      }

      return bundleId;
    }

    /// <summary>
    /// バナーメッセージの切り分け
    /// </summary>
    public static string GetBannerMessagePrefix(IBattleArea area)
    {
      string message = string.Empty;
      if (area == null) return message;

      // カップ戦の場合
      if (area.EventAreaType == BattleEventAreaType.CUP || area.EventAreaType == BattleEventAreaType.BWMATCH) {
        var schedule = area.CurrentSchedule;
        // A missing current schedule becomes UNKNOWN and falls to the default branch.
        var term = (schedule != null) ? schedule.Term : BattleScheduleTerm.UNKNOWN;
        switch (term) {
        case BattleScheduleTerm.BATTLE:
        case BattleScheduleTerm.TRUCE:
          message = "開催期間";
          break;
        case BattleScheduleTerm.PREPARATION:
          message = "準備中";
          break;
        case BattleScheduleTerm.TOTALIZATION:
          message = "集計中";
          break;
        case BattleScheduleTerm.RESULT:
          message = "結果掲載中";
          break;

        // 判断が取れない場合
        default:
          // Without a known term, a positive ToTime is treated as an open period and anything else
          // as out of period.
          if (area.ToTime > 0)
            message = "開催期間";
          else
            message = "開催期間外";
          break;
        }
        // その他のイベント
      } else if (area.IsEvent) {
        // Non-cup events get the open-period text in this branch; a ToTime of 0 is only logged,
        // not changed.
        if (area.ToTime <= 0) {
          Debug.LogError("`Area.ToTime`が0のため、正しいバナーメッセージが取得できません。");
        }
        message = "開催期間";

        // クエストいれない
      } else if (area.IsQuest) {
        // An area that is both an event and a quest takes the event branch, because IsEvent is
        // checked first.
        message = string.Empty;
      }
      return message;
    }

    /// <summary>
    /// `編成`が変更ができるかの判断
    /// </summary>
    public static bool EditableDeckTerm(IBattleArea area)
    {
      if (area == null) return false;

      // Editing is allowed only during preparation, battle and truce terms; with no current
      // schedule the answer is false.
      var schedule = GetScheduleNow(area);
      if (schedule == null) return false;

      switch (schedule.Term) {
      case BattleScheduleTerm.PREPARATION:
      case BattleScheduleTerm.BATTLE:
      case BattleScheduleTerm.TRUCE:
        return true;
      }

      return false;
    }

    /// <summary>
    /// 現在戦闘に必要となるスタミナを取得する
    /// </summary>
    public static int GetBattleStaminaNow(IBattleArea area)
    {
      if (area == null) return 0;
      // BonusHelper applies the area's bonus list to DefaultStamina.
      return BonusHelper.GetRequiredStamina(area.DefaultStamina, area.BonusList);
    }

    /// <summary>
    /// 現在ステージの戦闘に必要となるスタミナを取得する
    /// </summary>
    public static int GetStageStaminaNow(BattleAreaModel area, int stageIndex)
    {
      if (area == null) return 0;
      if (area.StageCount <= stageIndex) {
        Debug.LogError("invalid stageIndex.");
        return 0;
      }
      // The stage's own stamina is used in place of the area default, with the same area bonuses
      // as GetBattleStaminaNow.
      var stamina = area[stageIndex].Stamina;
      return BonusHelper.GetRequiredStamina(stamina, area.BonusList);
    }

    /// <summary>
    /// 現在の称号IDを取得する
    /// </summary>
    public static CupTitleId GetProgressCupTitleId(IBattleArea area)
    {
      // Only cup areas have a title, and a Ranking of 0 or less gives UNKNOWN.
      if (area.EventAreaType != BattleEventAreaType.CUP) return CupTitleId.UNKNOWN;

      CupTitleId cupTitleId = Common.CupTitleId.UNKNOWN;
      if (area.Ranking <= 0) return cupTitleId;

      // FirstOrDefault is used for its side effect: the predicate records the title of the first
      // threshold whose inclusive From..To range holds Ranking, and it stops there. Example:
      // Ranking 15 with ranges 1-10 and 11-100 gives the second title, and no match leaves
      // UNKNOWN.
      area.RankingThresholds.FirstOrDefault(threshold => {
        bool isTarget = threshold.From <= area.Ranking && threshold.To >= area.Ranking;
        if (isTarget) {
          cupTitleId = threshold.TitleId;
        }
        return isTarget;
      });

      return cupTitleId;
    }

    /// <summary>
    /// スタミナ半分ボーナスを付与しているかどうか
    /// </summary>
    public static bool ExistHalfStaminaBonusNow(ImmutableBonusListModel bonusList)
    {
      if (bonusList == null) return false;

      // A null bonus list counts as having no half-stamina bonus.
      return bonusList.ExistHalfStaminaBonusNow();
    }

    /// <summary>
    /// Modelクラスで保持してスケジュールの管理をするのは無理がありそうなので、
    /// 一旦間に噛ませる
    /// </summary>
    public static ImmutableBattleScheduleModel GetScheduleNow(IBattleArea area)
    {
      if (area == null) return null;
      if (area.ScheduleList == null) return null;
      return area.ScheduleList.GetNow();
    }
    public static ImmutableBattleScheduleModel GetNextBattleSchedule(IBattleArea area, ImmutableBattleScheduleModel schedule)
    {
      if (area == null || area.ScheduleList == null || schedule == null) return null;
      // Returns null when the area, its schedule list or the given schedule is missing.
      return area.ScheduleList.GetNext(schedule);
    }
    public static ImmutableBattleScheduleModel GetNextDayFirstBattleTermSchedule(IBattleArea area)
    {
      if (area == null || area.ScheduleList == null) return null;
      return area.ScheduleList.GetNextDayFirstBattleTerm();
    }
    public static ImmutableBattleScheduleModel GetTargetTermSchedule(IBattleArea area, BattleScheduleTerm targetterm)
    {
      if (area == null || area.ScheduleList == null) return null;
      return area.ScheduleList.GetSchedule(targetterm);
    }

    public static string GetEventBGM<T>(List<T> list) where T : IBattleArea
    {
      // A null list gets the same name as the case where no cup area is found.
      if (list == null)
        return "mus014";

      bool isResult = false;
      // Only the first cup area in the list decides the result; other areas are ignored.
      T area = list.FirstOrDefault((area2) => {
        return area2.EventAreaType == BattleEventAreaType.CUP;
      });

      // カップ戦の取得ができているか
      if (area != null) {
        // 今が結果確認中かどうか
        var schedule = BattleAreaHelper.GetScheduleNow(area);
        // With no current schedule, isResult stays false. isResult is true when the term is
        // anything other than RESULT, and that selects "mus017".
        isResult = schedule != null && schedule.Term != BattleScheduleTerm.RESULT;
      }
      return isResult ? "mus017" : "mus014";
    }

    /// <summary>
    /// Colosseum types CD, CT and CW share one category, and any type not listed returns null.
    /// </summary>
    public static string GetEventCategoryName(EventBattleType eventBattleType) {
      string category = null;
      switch (eventBattleType) {
        case EventBattleType.CD:
        case EventBattleType.CT:
        case EventBattleType.CW:
          category = "colosseum";
          break;
        case EventBattleType.CP:
          category = "cup";
          break;
        case EventBattleType.TERM:
          category = "battle_term";
          break;
        case EventBattleType.TIME:
          category = "battle_time";
          break;
        case EventBattleType.WEEK:
          category = "battle_week";
          break;
        case EventBattleType.STORE:
          category = "store";
          break;
        case EventBattleType.PURCHASE:
          category = "purchase";
          break;
        case EventBattleType.BW:
          category = "bw";
          break;
        default: break;
      }
      return category;
    }

    #region private method
    private static string GetBannerBundleIdFromQuestArea(IBattleArea area)
    {
      return "q" + area.Id;
    }

    private static string GetBannerBundleIdFromColosseumArea(IBattleArea area)
    {
      // An empty BannerId counts as missing, the same as null.
      if (!string.IsNullOrEmpty(area.BannerId))
        return area.BannerId;

      return area.ColosseumShortId;
    }

    private static string GetBannerBundleIdByTerm(IBattleArea area)
    {
      // カップ戦
      // NOTE: `area.CurrentSchedule` は一度 `get` すると値が変更しない
      var schedule = area.CurrentSchedule;
      // Without a schedule, a positive ToTime is taken as the battle term; otherwise the term
      // stays UNKNOWN after a warning.
      var term = BattleScheduleTerm.UNKNOWN;
      if (schedule == null) {
        // カップ戦に開催中になっている
        if (area.ToTime > 0) {
          term = BattleScheduleTerm.BATTLE;
          // カップ戦に開催中がない？
        } else {
          Debug.LogWarning("カップ戦の時間`area.ToTime`が0です");
        }
      } else {
        term = schedule.Term;
      }

      // 休戦日は戦闘中と同じ扱い
      if (term == BattleScheduleTerm.TRUCE)
        term = BattleScheduleTerm.BATTLE;

      // UNKNOWN is only logged and not blocked, so the id still ends in "_unknown".
      if (term == BattleScheduleTerm.UNKNOWN) {
        Debug.LogError("`BattleScheduleTerm.UNKNOWN`用のバンドルはありません");
      }

      // The enum name is lowercased. Because a truce is mapped to battle above, Id 4 during a
      // truce also gives "4_battle".
      var termName = term.ToString().ToLower();
      return area.Id + "_" + termName;
    }
    #endregion
  }
}
