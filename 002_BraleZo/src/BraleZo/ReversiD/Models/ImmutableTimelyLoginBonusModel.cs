/*
 * Adds a progress value and the caller-supplied LoginBonusModelType to the base login bonus.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{

  public class ImmutableTimelyLoginBonusModel : ImmutableLoginBonusBaseModel
  {
    public ImmutableTimelyLoginBonusModel(JSONNode node, LoginBonusModelType type) : base(node)
    {
      Parse(node);
      // Set after Parse and taken only from the argument, never from the node.
      LoginBonusType = type;
    }

    /// <summary>
    /// 目標進捗。
    /// </summary>
    public int Progress { get; protected set; }

    public LoginBonusModelType LoginBonusType { get; protected set; }

    void Parse(JSONNode node)
    {
      Progress = ParseJSONValue(node, "progress", -1);
    }
  }

}
