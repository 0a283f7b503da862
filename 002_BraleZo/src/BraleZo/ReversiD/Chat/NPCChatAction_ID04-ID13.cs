/*
 * Concrete NPC chat actions. Each fixes an ActionID, a priority, an execute timing and a list of
 * chat action codes, all at weight 1. Each also supplies a CheckConditions predicate over the
 * GameMaster, the ModelVisitor and the proxy's chat histories. The base CheckConditions always
 * returns true, so it never blocks a check. Several actions test NPCChatHistory by reference
 * against the current instance, so that action instance fires at most once per history.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BraleZo.ReversiD.Battles.Models;

using UnityEngine;


namespace BraleZo.ReversiD.Chat
{
	#region ID04_FarewellLose
  /// <summary>
  /// Offers five candidate codes with a 0 to 1 wait range. It has HIGH priority and runs at
  /// NextTurnCount.
  /// </summary>
  public class ID04_FarewellLose : NPCChatAction
  {
    public ID04_FarewellLose()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("g06", 1),
          new ChatActionTypeDataObject ("g09", 1),
          new ChatActionTypeDataObject ("n06", 1),
          new ChatActionTypeDataObject ("n10", 1),
          new ChatActionTypeDataObject ("p04", 1),
        };
      FluctionTime = new FluctionTime (0, 1);
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID4;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.HIGH;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    /// <summary>
    /// The base result is discarded here. Because of short-circuiting, IsWin is read only when
    /// UpdateBattleResult returns true, and UpdateBattleResult runs on every check.
    /// </summary>
    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      base.CheckConditions (npcChat, gameMaster, modelVisitor);

      return gameMaster.UpdateBattleResult () && gameMaster.Battle.IsWin;
    }

    #endregion

    public override string ToString ()
    {
      // The base ToString supplies the "[NPCChat.CheckConditions]: " prefix that every subclass
      // string starts with.
      return string.Format ("{0} Type: FarewellLose: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
	#endregion

  #region ID05_FarewellWin
  /// <summary>
  /// Has two candidate codes, a 0 to 1 wait range, HIGH priority and NextTurnCount timing.
  /// </summary>
  public class ID05_FarewellWin : NPCChatAction
  {
    public ID05_FarewellWin()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("g06", 1),
          new ChatActionTypeDataObject ("g09", 1),
        };
      FluctionTime = new FluctionTime (0, 1);
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID5;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.HIGH;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    /// <summary>
    /// As in ID04, UpdateBattleResult is called on each check, and IsLose is read only when it
    /// returns true.
    /// </summary>
    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      base.CheckConditions (npcChat, gameMaster, modelVisitor);

      return gameMaster.UpdateBattleResult () && gameMaster.Battle.IsLose;
    }

    #endregion

    public override string ToString ()
    {
      return string.Format ("{0} Type: FarewellWin: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
  #endregion

  #region ID06_PlayerComboSkillDamage
  /// <summary>
  /// Sets no FluctionTime, so it keeps the inherited 0.7 to 1.5 wait.
  /// </summary>
  public class ID06_PlayerComboSkillDamage : NPCChatAction
  {
    public ID06_PlayerComboSkillDamage()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("p01", 1),
          new ChatActionTypeDataObject ("p02", 1),
          new ChatActionTypeDataObject ("p03", 1),
        };
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID6;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.NORMAL;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      base.CheckConditions (npcChat, gameMaster, modelVisitor);
      // A missing visitor or a missing combo list yields false instead of throwing.
      if (modelVisitor == null || modelVisitor.InvokedComboLoc == null)
        return false;

      // This is true only on the NPC's turn (IsPlayersTurn false) when at least one combo location
      // was invoked. ID07 tests the same thing on the player's turn.
      return !gameMaster.IsPlayersTurn && modelVisitor.InvokedComboLoc.Count > 0;
    }

    #endregion

    public override string ToString ()
    {
      return string.Format ("{0} Type: NPCComboSkillDamage: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
  #endregion

  #region ID07_NPCComboSkillDamage
  /// <summary>
  /// Same shape as ID06, with its own three codes and the inherited wait range.
  /// </summary>
  public class ID07_NPCComboSkillDamage : NPCChatAction
  {
    public ID07_NPCComboSkillDamage()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("n03", 1),
          new ChatActionTypeDataObject ("n09", 1),
          new ChatActionTypeDataObject ("o03", 1),
        };
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID7;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.NORMAL;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      base.CheckConditions (npcChat, gameMaster, modelVisitor);
      if (modelVisitor == null || modelVisitor.InvokedComboLoc == null)
        return false;

      // True only on the player's turn with at least one invoked combo location. Together with
      // ID06, exactly one of the two can match for a given non-empty combo list.
      return gameMaster.IsPlayersTurn && modelVisitor.InvokedComboLoc.Count > 0;
    }

    #endregion

    public override string ToString ()
    {
      return string.Format ("{0} Type: PlayerComboSkillDamage: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
  #endregion

  #region ID08_Reply2O02
  /// <summary>
  /// Has four candidate codes and a 0 to 1 wait range.
  /// </summary>
  public class ID08_Reply2O02 : NPCChatAction
  {
    public ID08_Reply2O02()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("o06", 1),
          new ChatActionTypeDataObject ("n01", 1),
          new ChatActionTypeDataObject ("n03", 1),
          new ChatActionTypeDataObject ("n06", 1)
        };
      FluctionTime = new FluctionTime (0, 1);
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID8;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.NORMAL;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    /// <summary>
    /// The history checks only run after the base returns true. The action is rejected once this
    /// instance appears in NPCChatHistory. It is accepted when any player entry matches "o02" or
    /// "o07", ignoring case.
    /// </summary>
    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      return
        base.CheckConditions (npcChat, gameMaster, modelVisitor) &&
        !npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
        npcChat.PlayerChatHistory.Any(x => HasChatActionType(x.ChatActionType, "o02", "o07"));
    }

    #endregion

    public override string ToString ()
    {
      return string.Format ("{0} Type: Reply2O02: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
  #endregion

  #region ID10_ReversalCount
  public class ID10_ReversalCount : NPCChatAction
  {
    /// <summary>
    /// The comparison below is strict, so SimpleCount must reach 5 before this action can fire.
    /// </summary>
    private readonly int TARGET_COUNT = 4;

    public ID10_ReversalCount()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("p01", 1),
          new ChatActionTypeDataObject ("p05", 1),
          new ChatActionTypeDataObject ("p06", 1),
        };
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID10;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.NORMAL;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      // The visitor is not used further, but a null visitor still makes the check fail before any
      // history lookup.
      if (modelVisitor == null)
        return false;

      return
        base.CheckConditions (npcChat, gameMaster, modelVisitor) &&
        !npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
        gameMaster.ReversalCountModel.SimpleCount > TARGET_COUNT;
    }

    #endregion

    public override string ToString ()
    {
      return string.Format ("{0} Type: ReversalCount: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
  #endregion

  #region ID11_MyTurn
  public class ID11_MyTurn : NPCChatAction
  {
    /// <summary>
    /// TurnCount must exceed this value, so the earliest qualifying turn count is 4.
    /// </summary>
    private readonly int TARGET_TURNCOUNT = 3;

    public ID11_MyTurn()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("o03", 1),
          new ChatActionTypeDataObject ("o05", 1),
          new ChatActionTypeDataObject ("o06", 1),
          new ChatActionTypeDataObject ("n01", 1),
          new ChatActionTypeDataObject ("n07", 1)
        };
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID11;
      }
    }

    /// <summary>
    /// LOW is the lowest priority among these actions. This is also the only one here that runs
    /// Immidiately rather than at NextTurnCount.
    /// </summary>
    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.LOW;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.Immidiately;
      }
    }

    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      // This fires once per history, as soon as TurnCount passes 3, with no dependence on the
      // player's chat.
      return
        base.CheckConditions (npcChat, gameMaster, modelVisitor) &&
        !npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
        gameMaster.TurnCount > TARGET_TURNCOUNT;
    }

    #endregion

    public override string ToString ()
    {
      return string.Format ("{0} Type: MyTurn: ActionID={1}, Priority={2}]", base.ToString (), ActionID, Priority);
    }
  }
  #endregion

	#region ID13
  /// <summary>
  /// Has no ToString override, so it prints only the base prefix. It keeps the inherited wait
  /// range.
  /// </summary>
  public class ID13 : NPCChatAction
  {
    public ID13()
    {
      ChatActionList = new List<ChatActionTypeDataObject>()
        {
          new ChatActionTypeDataObject ("o05", 1),
          new ChatActionTypeDataObject ("p05", 1),
          new ChatActionTypeDataObject ("o03", 1),
          new ChatActionTypeDataObject ("n01", 1),
        };
    }

    #region implemented abstract members of NPCChatAction

    public override Chat.NPC.NPCActionID ActionID {
      get {
        return NPC.NPCActionID.ID13;
      }
    }

    public override ChatActionPriority Priority {
      get {
        return ChatActionPriority.NORMAL;
      }
    }

    public override ExecuteTiming Timing {
      get {
        return ExecuteTiming.NextTurnCount;
      }
    }

    public override bool CheckConditions (IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
    {
      // Accepted once, when any player entry matches "o05", "o06" or "o07" ignoring case. "o07"
      // also satisfies ID08, so both can qualify from the same player message.
      return
        base.CheckConditions (npcChat, gameMaster, modelVisitor) &&
        !npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
        npcChat.PlayerChatHistory.Any(x => HasChatActionType(x.ChatActionType, "o05","o06", "o07"));
    }

    #endregion
  }
  #endregion
}
