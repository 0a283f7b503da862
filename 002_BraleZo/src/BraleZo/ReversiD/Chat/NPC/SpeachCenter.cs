/*
 * Chooses a talkativeness type for an NPC. The static constructor loads one type and appearance
 * ratio per NPCChat row, or three fixed defaults when that data is null or empty.
 * GetSpeechCenterType turns the ratios into integer weights and returns the type at the index that
 * MathUtils.GetRandomIndex returns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Chat.NPC
{
  #region SpeechCenter
  public static class SpeechCenter
  {
    static List<SpeechCenterValueObject> speechCenterList;

    static SpeechCenter()
    {
      speechCenterList = new List<SpeechCenterValueObject> ();
      if (Models.StaticData.Instance.NPCChat != null && Models.StaticData.Instance.NPCChat.Count > 0)
      {
        for (int i = 0; i < Models.StaticData.Instance.NPCChat.Count; i++)
        {
          // The type text is upper-cased before Enum.Parse, so it must match a SpeechCenterType
          // name, or Enum.Parse throws inside the static constructor. Every row is added,
          // including repeated types.
          var vo = new SpeechCenterValueObject ((SpeechCenterType)Enum.Parse (typeof(SpeechCenterType), Models.StaticData.Instance.NPCChat [i]
            ["type"].Value.ToUpper ()),
              Models.StaticData.Instance.NPCChat [i]
            ["appearance_ratio"].AsFloat);
          speechCenterList.Add (vo);
        }
      }
      else
      {
        speechCenterList.Add (new SpeechCenterValueObject (SpeechCenterType.TALKATIVE, 0.2f));
        speechCenterList.Add (new SpeechCenterValueObject (SpeechCenterType.NORMAL, 0.35f));
        speechCenterList.Add (new SpeechCenterValueObject (SpeechCenterType.RETICENT, 0.45f));
      }
    }
    
    public static SpeechCenterType GetSpeechCenterType()
    {
      int[] ratios = new int[speechCenterList.Count];

      // Each ratio is scaled by 100 and truncated to an int, so 0.2 becomes 20 and any ratio under
      // 0.01 becomes weight 0.
      ratios = speechCenterList.Select (x => (int)(x.Rate * 100)).ToArray ();

      int index = MathUtils.GetRandomIndex (ratios);

      return speechCenterList [index].SpeechCenterType;
    }
  }

  class SpeechCenterValueObject
  {
    public SpeechCenterValueObject(SpeechCenterType type, float rate)
    {
      SpeechCenterType = type;
      Rate = rate;
    }

    public SpeechCenterType SpeechCenterType { get; private set; }
    public float Rate { get; private set; }

    public override string ToString ()
    {
      return string.Format ("[SpeechCenterValueObject: SpeechCenterType={0}, Rate={1}]", SpeechCenterType, Rate);
    }
  }
  #endregion
}
