/*
 * Adds the consecutive-login count and the days remaining to the shared login bonus fields. They
 * are parsed after the base constructor has read the id, title and rewards.
 */
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
  /// <summary>
  /// 連続ログインボーナスモデル
  /// </summary>
  public class ImmutableContinuouslyLoginBonusModel : ImmutableLoginBonusBaseModel
  {
    public ImmutableContinuouslyLoginBonusModel(JSONNode node) : base(node)
    {
      Parse(node);
    }
    /// <summary>
    /// 継続ログイン日数
    /// </summary>
    public int ContinuousLoginCount { get; private set; }

    /// <summary>
    /// 連続登録日数まであと何日か
    /// </summary>
    public int Remain { get; private set; }

    /// <summary>
    /// 報酬受け取り可能かどうか
    /// </summary>
    public bool IsAchievement
    {
      // A missing remain value parses as -1, so only an explicit 0 counts as achieved.
      get { return Remain == 0; }
    }

    private void Parse(JSONNode node)
    {
      ContinuousLoginCount = ParseJSONValue(node, "continuous_login_count", -1);
      Remain = ParseJSONValue(node, "remain", -1);
    }
  }
}
