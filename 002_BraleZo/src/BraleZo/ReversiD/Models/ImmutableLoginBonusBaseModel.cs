/*
 * Parses the fields shared by every login bonus: id, title, banner address, the ordered reward
 * list, and an optional daily reward picked from that list by index. Derived models call this
 * constructor first, then run their own private Parse on the same node.
 */
using UniLinq;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
  /// <summary>
  /// ログイン系ボーナスで使用する本当に基底のクラス
  /// </summary>
  public class ImmutableLoginBonusBaseModel : AppModel
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ImmutableLoginBonusBaseModel(JSONNode node)
    {
      Parse(node);
    }


    /// <summary>
    /// ログインボーナスごとのID。
    /// それぞれ固有の値を持っています。
    /// </summary>
    public int ID { get; protected set; }

    public virtual string Title { get; protected set; }

    /// <summary>
    /// 報酬配列
    /// </summary>
    public List<ImmutableRewardModel> Rewards { get; protected set; }

    /// <summary>
    /// 毎日贈られる報酬。
    /// 必要ないログインボーナスの場合、NULL参照になるので注意。
    /// </summary>
    public ImmutableRewardModel DistReward { get; protected set; }

    public string BannerURL { get; private set; }

    void Parse(JSONNode node)
    {

      ID = ParseJSONValue(node, "id", -1);

      Title = ParseJSONValue<string>(node, "title", null);

      BannerURL = ParseJSONValue<string>(node, "banner_url", null);

      int index = 0;
      // The captured index rises as the List constructor enumerates the children, so rewards get
      // 0, 1, 2 in JSON order. A missing or non-array reward node makes AsArray null, and this
      // line then throws.
      Rewards = new List<ImmutableRewardModel>(node["reward"].AsArray.Childs.Select(reward => new ImmutableRewardModel(index++, reward)));

      // dist_reward is an index into Rewards. The default of -1 leaves DistReward null, and an
      // index past the end throws.
      int distRewardIndex = ParseJSONValue(node, "dist_reward", -1);
      if (distRewardIndex >= 0)
      {
        DistReward = Rewards[distRewardIndex];
      }
    }

  }

}
