/*
 * Holds the missions of one mission type, parsed from JSON into mAllMissions. When the node has no
 * group they come as one flat list; otherwise they are the concatenation of per-group lists.
 * Lookups by id search mAllMissions across every group. The new-mission and completion checks
 * instead read AvailableDisplayMissions, a separate list that this class creates empty and whose
 * setter is protected. Group holds the group currently in force and filters several of those
 * checks.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Main.Models
{

  public class ImmutableMissionTypeModel : AppModel
  {
    public ImmutableMissionTypeModel(MissionType type, JSONNode node)
    {
      Type = type;

      // Created before Parse so the list is never null, even when no missions are parsed.
      AvailableDisplayMissions = new List<IMission>();

      Parse(node);
    }

    public MissionType Type { get; private set; }
    public int Badge { get; protected set; }
    public bool Changeable { get; protected set; }
    public MissionGroup Group { get; protected set; }
    public List<IMission> AvailableDisplayMissions { get; protected set; }

    public bool HasGroup()
    {
      return Group != MissionGroup.UNKNOWN;
    }

    public bool IsNew()
    {
      // True when any displayed mission belongs to the current Group and is flagged new. An empty
      // list gives false.
      var search = AvailableDisplayMissions.FirstOrDefault(
          mission => Group == mission.Group && mission.IsNew
      );

      return null != search;
    }

    /// <summary>
    /// IDから指定されたMissionの取得
    /// 全てのGroupにまたがって検索する
    /// </summary>
    public IMission GetMissionById(int id)
    {
      // Returns null when nothing matches. With duplicate ids, the first parsed mission wins.
      var search = mAllMissions.FirstOrDefault(mission => mission.Id == id);

      return search;
    }

    /// <summary>
    /// 現在進行形のミッションかどうか
    /// </summary>
    public bool ChangeableAt(int id)
    {
      // A mission is changeable only when it exists, this type is Changeable, it is not a complete
      // mission and its status is still PROGRESS.
      var mission = GetMissionById(id);
      if (null == mission)
      {
        return false;
      }

      if (!Changeable)
      {
        return false;
      }

      if (mission.IsCompleteMission)
      {
        return false;
      }

      return MissionStatus.PROGRESS == mission.Status;
    }

    /// <summary>
    /// 現在のグループ内のミッションがすべて完了しているか
    /// </summary>
    public bool IsAllMissionsCompletedPerGroup()
    {
      // Starts as true, so an empty list, or one with no mission in the current group, counts as
      // completed.
      bool isPCompleted = true;

      foreach (var m in AvailableDisplayMissions)
      {
        if (m.Group == Group && m.Status != MissionStatus.COMPLETE)
        {
          isPCompleted = false;
          break;
        }
      }

      return isPCompleted;
    }

    /// <summary>
    /// ビギナーミッションがすべて完了しているかどうか
    /// </summary>
    public bool IsBeginnerAllMissionsCompleted()
    {
      if (MissionType.BEGINNER != Type)
      {
        return false;
      }

      // When the type as a whole is already in the COMPLETE group, the per-mission check is
      // skipped. Otherwise every displayed mission, in any group, must be COMPLETE.
      if (Group == MissionGroup.COMPLETE)
      {
        return true;
      }

      foreach (var mission in AvailableDisplayMissions)
      {
        if (mission.Status != MissionStatus.COMPLETE)
        {
          return false;
        }
      }

      return true;
    }

    protected virtual IMission CreateMission(MissionType type, MissionGroup group, JSONNode node)
    {
      return new ImmutableMissionModel(type, group, node);
    }

    protected List<IMission> mAllMissions;

    void Parse(JSONNode node)
    {
      Changeable = ParseJSONValue(node, "changeable", 0) == 1 ? true : false;
      Badge = ParseJSONValue(node, "badge", 0);
      Group = ParseEnum(node, "group", MissionGroup.UNKNOWN);

      if (MissionGroup.UNKNOWN == Group)
      {
        mAllMissions = ParseMissions(MissionGroup.UNKNOWN, node["mission"]);
      }
      else
      {
        mAllMissions = new List<IMission>();

        // Walks enum values 1 to 3. Each value's name in lower case is used as the child key
        // holding that group's mission array, and the groups are appended in that order.
        for (int i = 1, l = 1 + 3; i < l; i++)
        {
          MissionGroup group = (MissionGroup)i;
          string groupName = group.ToString().ToLower();

          List<IMission> missions = ParseMissions(group, node[groupName]["mission"]);
          mAllMissions.AddRange(missions);
        }
      }
    }

    List<IMission> ParseMissions(MissionGroup group, JSONNode node)
    {
      var missions = new List<IMission>();

      // A missing or non-array node gives an empty list instead of an error.
      var arr = node.AsArray;
      if (arr == null)
      {
        return missions;
      }

      var count = arr.Count;
      for (int i = 0; i < count; i++)
      {
        // Every mission is tagged with this model's Type, together with the group it was read
        // under.
        var mission = CreateMission(Type, group, arr[i]);

        missions.Add(mission);
      }

      return missions;
    }
  }
}
