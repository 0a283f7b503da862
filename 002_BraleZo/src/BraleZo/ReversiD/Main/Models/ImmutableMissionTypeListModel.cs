/*
 * Splits a mission JSON payload into one ImmutableMissionTypeModel per mission type, held in a
 * dictionary that Parse builds once from the beginner, daily, event and total child nodes. Lookups
 * and badge totals read only that dictionary. Subclasses can swap the per-type model by overriding
 * CreateMissionType.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
  public class ImmutableMissionTypeListModel : AppModel
  {
    public ImmutableMissionTypeListModel(JSONNode node)
    {
      Parse(node);
    }

    public double CurrentTime { get; protected set; }

    /// <summary>
    /// 指定したTypeのミッションを取得する
    /// </summary>
    public ImmutableMissionTypeModel GetMissionType(MissionType type)
    {
      if (!mMissionTypes.ContainsKey(type))
      {
        Debug.LogError("指定したtypeのミッションは存在しません: " + type);
        // Parse stores exactly four keys, so this branch is reached only for a type other than
        // those four.
        return null;
      }

      var t = mMissionTypes[type];
      return t;
    }

    /// <summary>
    /// ゲストユーザーのビギナーミッションクリア判定に用いる
    /// </summary>
    public bool IsAllBeginnerMissionsCompleted()
    {
      // Uses the indexer directly, because Parse always stores a BEGINNER entry.
      var type = mMissionTypes[MissionType.BEGINNER];
      return type.IsBeginnerAllMissionsCompleted();
    }

    /// <summary>
    /// バッジの合計個数
    /// </summary>
    public int GetTotalBadge()
    {
      int total = 0;
      foreach (var type in mMissionTypes.Keys)
      {
        var t = mMissionTypes[type];
        total += t.Badge;
      }

      return total;
    }

    /// <summary>
    /// 総合以外のバッジの合計個数
    /// </summary>
    public int GetBadgeExceptTotal()
    {
      // Same sum as GetTotalBadge, but skips the TOTAL entry. For example, badges of 1, 2, 0 and 3
      // for beginner, daily, event and total give 3 here and 6 there.
      int total = 0;
      foreach (var type in mMissionTypes.Keys)
      {
        if (type == MissionType.TOTAL)
        {
          continue;
        }

        var t = mMissionTypes[type];
        total += t.Badge;
      }

      return total;
    }

    /// <summary>
    /// Called from Parse inside the constructor, so an override runs before the subclass's own
    /// constructor body has executed.
    /// </summary>
    protected virtual ImmutableMissionTypeModel CreateMissionType(MissionType type, JSONNode node)
    {
      return new ImmutableMissionTypeModel(type, node);
    }

    protected Dictionary<MissionType, ImmutableMissionTypeModel> mMissionTypes;

    void Parse(JSONNode node)
    {
      // A new dictionary is made on each parse, and every entry is created even when its child
      // node is missing.
      mMissionTypes = new Dictionary<MissionType, ImmutableMissionTypeModel>();
      mMissionTypes[MissionType.BEGINNER] = CreateMissionType(MissionType.BEGINNER, node["beginner"]);
      mMissionTypes[MissionType.DAILY] = CreateMissionType(MissionType.DAILY, node["daily"]);
      mMissionTypes[MissionType.EVENT] = CreateMissionType(MissionType.EVENT, node["event"]);
      mMissionTypes[MissionType.TOTAL] = CreateMissionType(MissionType.TOTAL, node["total"]);
    }
  }
}
