/*
 * Adds setters that overwrite the summary's news, Reversi channel and news-event update flags.
 * MutableUserModel creates this type so that its Read methods can clear these flags.
 */
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{

  public class MutableSummaryModel : ImmutableSummaryModel
  {

    public MutableSummaryModel(JSONNode jsonNode) : base(jsonNode) { }

    public void ChangeNewsUpdate(bool isNew)
    {
      NewsUpdate = isNew;
    }

    public void ChangeReversiChannelUpdate(bool isNew)
    {
      ReversiChannelUpdate = isNew;
    }

    public void ChangeNewsEventUpdate(bool isNew)
    {
      NewsEventUpdate = isNew;
    }

  }
}
