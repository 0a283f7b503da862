using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Chat.NPC
{
  #region NPCClass
  /// <summary>
  /// An opponent's talkativeness is rolled once at construction, and its per-action reaction rates
  /// are copied from that type's table.
  /// </summary>
  public class NPCClass : INPC
  {
    List<ReactionRateValueObject> ReactionRateList;

		public NPCClass ()
		{
      this.Type = SpeechCenter.GetSpeechCenterType ();
			ReactionRateList = ReactionRate.GetReactionRate (Type);
		}

    public SpeechCenterType Type { get; private set; }

		public static INPC ChoiceNPC ()
		{
			return new NPCClass ();
		}

    public bool Speak(NPCActionID id)
    {
      // Actions with no rate entry never speak.
      var rateVo = ReactionRateList.Find(x => x.NPCActionID == id);
      if (rateVo == null)
        return false;
      
      // Rate is used as a probability weight. 0 keeps the action silent and 1.00 (TALKATIVE, index
      // 0) always speaks.
      bool result = MathUtils.GetBoolWithWeight (rateVo.Rate);

      return result;
    }

    /// <summary>
    /// Overwrites only the rates whose ActionID is already in the list. Stamps for unknown IDs are
    /// ignored, and a duplicate ID leaves the last weight in place.
    /// </summary>
    public void UpdateReactionRateList (List<EnemyStampVO> enemyStampList)
    {
      enemyStampList
        .ForEach(x => {
          ReactionRateValueObject valueObject = ReactionRateList.FirstOrDefault (y => x.ActionID == y.NPCActionID);
          if (valueObject != null)
            valueObject.UpdateRate (x.Weight);
        });
    }
  }
  #endregion

  #region ReactionRateValueObject
  public class ReactionRateValueObject
  {
    public ReactionRateValueObject (NPCActionID npcActionId, float rate)
    {
      NPCActionID = npcActionId;
      Rate = rate;
    }

    public NPCActionID NPCActionID { get; private set; }
    public float Rate { get; private set; }

    public void UpdateRate(float newRate)
    {
      Rate = newRate;
    }

    public override string ToString ()
    {
      return string.Format ("[NPCChat.ReactionRateValueObject: NPCActionID:{0}, Rate:{1}]", NPCActionID, Rate);
    }
  }
  #endregion

  #region ReactionRate
  /// <summary>
  /// Rate tables per talkativeness type. Array index i is the rate for the NPCActionID whose
  /// integer value is i + 1.
  /// </summary>
  public static class ReactionRate
  {
    private static Dictionary<SpeechCenterType, float[]> reactionRateDic = new Dictionary<SpeechCenterType, float[]>();

    static ReactionRate()
    {
      if (Models.StaticData.Instance.NPCChat != null && Models.StaticData.Instance.NPCChat.Count > 0)
      {
        // A "type" value that does not name a SpeechCenterType makes Enum.Parse throw inside the
        // static constructor, so the class fails to initialize. Rates are comma-separated and
        // parsed with float.Parse in the invariant culture. A later row with the same type replaces
        // an earlier one.
        for (int i = 0; i < Models.StaticData.Instance.NPCChat.Count; i++)
          reactionRateDic [(SpeechCenterType)Enum.Parse (typeof(SpeechCenterType), Models.StaticData.Instance.NPCChat[i]["type"].Value.ToUpper ())] = Models.StaticData.Instance.NPCChat [i]
            ["invocation_rate"].Value.Split (',').Select (x => float.Parse (x, CultureInfo.InvariantCulture)).ToArray ();
      }
      else
      {
        // The built-in TALKATIVE table has 12 entries while NORMAL and RETICENT have 11. Any ID
        // past the end falls into the catch below and gets 0.
        reactionRateDic = new Dictionary<SpeechCenterType, float[]> ()
        {
            { SpeechCenterType.TALKATIVE,       new float[] { 1.00f, 0.50f, 0.40f, 0.20f, 0.20f, 0.10f, 0.10f, 0.30f, 0.00f, 0.20f, 0.05f, 0.00f}},
            { SpeechCenterType.NORMAL,          new float[] { 0.25f, 0.20f, 0.10f, 0.05f, 0.05f, 0.05f, 0.05f, 0.15f, 0.00f, 0.10f, 0.02f}},
            { SpeechCenterType.RETICENT,        new float[] { 0.05f, 0.00f, 0.00f, 0.02f, 0.02f, 0.00f, 0.00f, 0.03f, 0.00f, 0.00f, 0.00f}},
        };
      }
    }

    public static List<ReactionRateValueObject> GetReactionRate(SpeechCenterType type)
    {
      var result = new List<ReactionRateValueObject>();

      // For an unknown type the list comes back empty, and Speak then always returns false.
      if (!reactionRateDic.ContainsKey (type))
        return result;

      foreach(NPCActionID npcId in Enum.GetValues(typeof(NPCActionID)))
      {
        // IDs start at 1 and the tables at index 0. If the ID's index is past the array end,
        // GetValue throws. The catch turns that into a rate of 0 rather than failing.
        try{
          result.Add (new ReactionRateValueObject (npcId, (float)reactionRateDic [type].GetValue ((int)npcId - 1)));
        }
        catch{
          result.Add (new ReactionRateValueObject (npcId, 0));
        }
      }

      return result;
    }
  }
  #endregion
}
