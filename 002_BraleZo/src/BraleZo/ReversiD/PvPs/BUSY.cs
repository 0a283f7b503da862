/*
 * Plays the opponent side locally once the rival is gone, so no step waits on the network. Each
 * handshake step logs a message and finishes at once, calling any callback it was given.
 * AcceptInitiativeMessage reports through callback_disconnectOpponent instead of a normal
 * callback. AcceptPutPiece shows the thinking gauge for a few seconds and then only flags the
 * command as timed out. TellTimeout runs the local timeout factory but sends nothing.
 */
using System;
using System.Collections;

using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.PvPs
{
  public class BUSY : Opponent
  {
    internal BUSY()
    {
    }

    override public IEnumerator SendInitiativeMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
    {
      Debug.Log("[PvP] SendInitiativeMessageが呼ばれる前に相手が切断した.");

      if (callback != null) callback();
      yield break;
    }

    override public IEnumerator AcceptInitiativeMessage(PvPPlayConnection playServer
                                                       , Action<PvPInfoMessage> callback
                                                       , Action callback_disconnectOpponent)
    {
      Debug.Log("[PvP] AcceptInitiativeMessageが呼ばれる前に相手が切断した.");

      if (callback_disconnectOpponent != null) callback_disconnectOpponent();
      yield break;
    }

    override public IEnumerator SendPreparedBattle(PvPPlayConnection playServer, Action callback)
    {
      Debug.Log("[PvP] SendPreparedBattleが呼ばれる前に相手が切断した.");

      if (callback != null) callback();
      yield break;
    }

    override public IEnumerator AcceptPreparedBattle(PvPPlayConnection playServer, Action callback)
    {
      Debug.Log("[PvP] AcceptPreparedBattleが呼ばれる前に相手が切断した.");

      if (callback != null) callback();
      yield break;
    }

    override protected IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null)
    {
      playServer.AddOutputHistory(string.Empty, "[PvP] 相手はAIなので入力受付開始の許可をスキップ");
      yield return null;

      if (sccess != null) sccess();
    }

    override protected IEnumerator AcceptStartInput(PvPPlayConnection playServer)
    {
      playServer.AddOutputHistory(string.Empty, "[PvP] 相手はAIなので入力受付開始の承諾をスキップ");

      PlayerUI.Instance.HideWaitingOpponent();
      yield return null;
    }

    override protected IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd)
    {
      playServer.AddOutputHistory(string.Empty, "[PvP] 相手はAIなので駒配置の許可をスキップ");
      yield return null;
    }

    override protected IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd)
    {
      ThinkingDisplay.Instance.Show();

      // Random.value lies in [0,1], so the sum is in [3,5] and the cast truncates it to 3 or 4
      // seconds, or 5 only when value is exactly 1.
      long thinkingSec = (long)(UnityEngine.Random.value * 2f + 3f);

      playServer.AddOutputHistory(string.Empty, "[PvP] AIのダミー思考時間::" + UnityEngine.Mathf.RoundToInt(thinkingSec));
      long now = DateTime.Now.Ticks;
      // endtime only scales the gauge below; the wait itself ends on thinkingSec.
      int endtime = PvPConstants.TURN_TIME + 5;
      long diff = 0;

      while (diff <= thinkingSec)
      {
        /// ターン開始からの経過時間
        diff = DateTime.Now.Ticks - now;

        ThinkingDisplay.Instance.Value = 1f - ((diff / (float)TimeSpan.TicksPerMillisecond) / (float)(endtime * 1000f));

        // diff is reused: as ticks it feeds the gauge, then integer division leaves whole seconds
        // for the loop test, so with thinkingSec 3 the loop ends only once 4 full seconds have
        // passed.
        diff = diff / TimeSpan.TicksPerSecond;

        yield return null;
      }

      ThinkingDisplay.Instance.Reset();

      playServer.AddOutputHistory(string.Empty, "[PvP] AIが駒配置");
      // No Place call is made here; the command is only flagged as timed out.
      placeCmd.IsTimeout = true;
    }

    override protected IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout)
    {
      yield return null;
      playServer.AddOutputHistory(string.Empty, "[PvP] 自分タイムアウトで自動駒配置");
      // The factory's returned command is discarded, and unlike Online.TellTimeout nothing is
      // reported to the server.
      if (timeout != null)
      {
        timeout();
      }
    }
  }
}
