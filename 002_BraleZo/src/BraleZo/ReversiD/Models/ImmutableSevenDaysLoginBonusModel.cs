/*
 * Adds the seven-day campaign's progress, time window and receive time to the base login bonus
 * fields. Each value falls back to a default when its key is missing.
 */
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{

  /// <summary>
  /// 七日間ログインボーナスモデル。
  /// </summary>
  public class ImmutableSevenDaysLoginBonusModel : ImmutableLoginBonusBaseModel
  {
    public const int MAX_REWARDS = 7;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ImmutableSevenDaysLoginBonusModel(JSONNode node) : base(node)
    {
      Parse(node);
    }


    /// <summary>
    /// 目標進捗。
    /// </summary>
    public int Progress { get; protected set; }

    public double ToTime { get; private set; }
    public double FromTime { get; private set; }
    public double ReceiveTime { get; private set; }

    void Parse(JSONNode node)
    {
      // Progress defaults to -1 and the three times default to 0.0 when their keys are absent.
      Progress = ParseJSONValue(node, "progress", -1);
      FromTime = ParseJSONValue(node, "from_time", 0.0);
      ToTime = ParseJSONValue(node, "to_time", 0.0);
      ReceiveTime = ParseJSONValue(node, "receive_time", 0.0);
    }
  }

}
