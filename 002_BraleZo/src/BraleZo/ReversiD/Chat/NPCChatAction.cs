/*
 * Shared base for NPC chat actions. Each action holds weighted chat action codes, a wait range and
 * a condition check. ChatAction passes the list weights to MathUtils.GetRandomIndex and returns
 * the code at that index. WaitingTime draws a fresh random wait inside FluctionTime on every read.
 * UpdateActionList can replace the candidates with a single stamp.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Chat
{
  public abstract class NPCChatAction : INPCAction
  {
    public NPCChatAction()
    {
      ChatActionList = new List<ChatActionTypeDataObject> ();

      // Subclasses that do not set their own range wait between 0.7 and 1.5.
      FluctionTime = new FluctionTime (0.7f, 1.5f);
    }

    #region Choice
    protected bool HasChatActionType(string a, params string[] arr)
    {
      // Compares case-insensitively in the current culture. With no candidates it returns false.
      return arr.Any (str => str.Equals (a, StringComparison.CurrentCultureIgnoreCase));
    }

    protected virtual bool IsMultiple { get { return false; } }
    #endregion

    #region INPCAction implementation

    public abstract Chat.NPC.NPCActionID ActionID { get; }
    public abstract ChatActionPriority Priority { get; }

    protected virtual FluctionTime FluctionTime { get; set; }
    public virtual float WaitingTime
    {
      get
      { return UnityEngine.Random.Range (FluctionTime.Min, FluctionTime.Max); }
    }

    public virtual List<ChatActionTypeDataObject> ChatActionList { get; protected set; }

    public virtual bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      return true;
    }

    public virtual ExecuteTiming Timing
    {
      get
      {
        return ExecuteTiming.Immidiately;
      }
    }
    public virtual string ChatAction ()
    {
      int[] weigts = ChatActionList.Select (x => x.Weight).ToArray();

      int index = MathUtils.GetRandomIndex(weigts);
      return ChatActionList [index].ChatActionType;
    }

    public virtual  void UpdateActionList (EnemyStampVO stampVO = null) 
    {
      // A null stamp, or one for another ActionID, leaves the list untouched. A match replaces all
      // candidates with the stamp at weight 1, so ChatAction then always returns that stamp ID.
      if (stampVO == null)
        return;

      if (ActionID != stampVO.ActionID)
        return;

      ChatActionList.Clear ();
      ChatActionList.Add (new ChatActionTypeDataObject (stampVO.StampID, 1));
    }
    #endregion

    public override string ToString ()
    {
      return string.Format ("[NPCChat.CheckConditions]: ");
    }
  }

  public class FluctionTime
  {
    public FluctionTime (float min, float max)
    {
      Min = min;
      Max = max;
    }
    public float Min { get; private set; }
    public float Max { get; private set; }
  }
}
