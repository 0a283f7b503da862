/*
 * Adds the total login count and a progress value to the base login bonus, and builds its title
 * from that count.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{

  /// <summary>
  /// デイリーログインボーナス用の報酬モデル
  /// </summary>
  public class ImmutableDailyLoginBonusModel : ImmutableLoginBonusBaseModel
  {
    public const int MAX_REWARDS = 5;

    public ImmutableDailyLoginBonusModel(JSONNode node) : base(node)
    {
      Parse(node);
    }

    /// <summary>
    /// 通算ログイン日数
    /// </summary>
    public int IncreaseLoginCount { get; private set; }


    /// <summary>
    /// 目標進捗。
    /// </summary>
    public int Progress { get; protected set; }

    public override string Title
    {
      // Overrides the base title, so the parsed title is never shown. For example, a count of 12
      // gives 通算12日目のボーナス, and a missing count gives -1 in the text.
      get { return string.Format("通算{0}日目のボーナス", IncreaseLoginCount); }
    }


    private void Parse(JSONNode node)
    {
      IncreaseLoginCount = ParseJSONValue(node, "increase_login_count", -1);
      Progress = ParseJSONValue(node, "progress", -1);
    }

  }

}
