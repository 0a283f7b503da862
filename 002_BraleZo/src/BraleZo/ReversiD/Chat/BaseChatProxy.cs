/*
 * A do-nothing chat proxy: it starts with empty player, NPC and action lists, its lookup and
 * condition methods return null or do nothing, and subclasses override them. A protected static
 * field holds a shared proxy instance.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Chat.NPC;

namespace BraleZo.ReversiD.Chat
{
  public class BaseChatProxy : IChatProxy
  {
    static protected IChatProxy _instance;

    public BaseChatProxy ()
    {
      PlayerChatHistory = new List<PlayerChatHistoryDataObject> ();
      NPCChatHistory = new List<NPCChatHistoryDataObject> ();
      ActionPool = new List<NPCActionValueObject> ();
    }

    #region IChatProxy implementation

    public virtual List<PlayerChatHistoryDataObject> PlayerChatHistory { get; protected set; }

    public virtual List<NPCChatHistoryDataObject> NPCChatHistory { get; protected set;}

    public virtual List<NPCActionValueObject> ActionPool { get; protected set;}

    public void Dispose ()
    {
      // Only the shared static reference is cleared. The three lists and their entries stay as
      // they are.
      _instance = null;
    }

    public virtual void SetPlayerChatHistory (string actionType)
    {
      return;
    }

    public virtual NPCChatHistoryDataObject FindAction (GameMaster gameMaster)
    {
      return null;
    }

    public virtual void CheckCondition (GameMaster gameMaster, ModelVisitor modelVisitor = null)
    { 

    }
    #endregion
  }
}
