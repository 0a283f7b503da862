/*
 * Adds a progress value and a from/to time window to the base login bonus, and formats that window
 * for display.
 */
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{

  /// <summary>
  /// 期間指定のログインボーナスモデル
  /// </summary>
  public class ImmutableSpecialLoginBonusModel : ImmutableLoginBonusBaseModel
  {

    /// <summary>
    /// Constructor.
    /// </summary>
    public ImmutableSpecialLoginBonusModel(JSONNode node) : base(node)
    {
      Parse(node);
    }


    /// <summary>
    /// 目標進捗。
    /// </summary>
    public int Progress { get; protected set; }

    public double ToTime { get; private set; }
    public double FromTime { get; private set; }

    public string SpecialDuration
    {
      get
      {
        // Both ends go through the same DateTimeUtils call with the yyyy/MM/dd pattern and are
        // joined with a spaced hyphen. Missing times stay 0.0 and are still passed to the
        // formatter.
        var fromDateText = DateTimeUtils.FormatFromUnixTime(FromTime, true, "yyyy/MM/dd");
        var toTimetText = DateTimeUtils.FormatFromUnixTime(ToTime, true, "yyyy/MM/dd");
        return fromDateText + " - " + toTimetText;
      }
    }

    void Parse(JSONNode node)
    {
      Progress = ParseJSONValue(node, "progress", -1);
      FromTime = ParseJSONValue(node, "from_time", 0.0);
      ToTime = ParseJSONValue(node, "to_time", 0.0);
    }
  }

}
