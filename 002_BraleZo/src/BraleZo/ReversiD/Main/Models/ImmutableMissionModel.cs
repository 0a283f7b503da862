/*
 * Holds one mission read from a JSON node. The constructor first stores the mission type and the
 * group it was listed under, then Parse copies the id, link, time window, reward, counts, status,
 * description and two flags. Count, Status, Description and the flags have protected setters, so
 * only subclasses can change them after construction.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
  public class ImmutableMissionModel : AppModel, IMission
  {
    public ImmutableMissionModel(MissionType type, MissionGroup group, JSONNode node)
    {
      Type = type;
      Group = group;

      Parse(node);
    }

    public MissionType Type { get; private set; }
    public MissionGroup Group { get; private set; }

    public int Id { get; private set; }
    public string Link { get; private set; }
    public double FromTime { get; private set; }
    public double ToTime { get; private set; }
    public ImmutableRewardModel Reward { get; private set; }
    public int ClearCount { get; private set; }
    public int Count { get; protected set; }
    public MissionStatus Status { get; protected set; }
    public string Description { get; protected set; }
    public bool IsCompleteMission { get; protected set; }
    public bool IsNew { get; protected set; }
    public bool IsInSession(double now) { return DateTimeUtils.IsDuration(now, FromTime, ToTime); }

    public bool IsActive(MissionGroup group)
    {
      if (group != Group)
      {
        return false;
      }

      // A mission counts as active only for its own group, and only while its status is neither
      // COMPLETE nor UNKNOWN. For example, a PROGRESS mission asked about with a different group
      // returns false.
      return (Status != MissionStatus.COMPLETE) && (Status != MissionStatus.UNKNOWN);
    }

    void Parse(JSONNode node)
    {
      Id = ParseJSONValue(node, "id", 0);
      Link = ParseJSONValue<string>(node, "link", null);
      FromTime = ParseJSONValue(node, "from_time", default(double));
      // A missing to_time becomes -1.0, while a missing from_time becomes 0.
      ToTime = ParseJSONValue(node, "to_time", -1.0);
      Reward = new ImmutableRewardModel(0, node["reward"]);
      ClearCount = ParseJSONValue(node, "clear_cnt", 0);
      Count = ParseJSONValue(node, "cnt", 0);
      // A missing or unparsable status becomes PROGRESS, so such a mission is active for its
      // group.
      Status = ParseEnum(node, "status", MissionStatus.PROGRESS);
      Description = ParseJSONValue(node, "desc", string.Empty);
      // Flags arrive as integers. Only 1 gives true, so 0, 2 or a missing key all give false.
      IsCompleteMission = (ParseJSONValue(node, "is_complete_mission", 0) == 1);
      IsNew = (ParseJSONValue(node, "is_new", 0) == 1);
    }
  }
}
