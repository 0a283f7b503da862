/*
 * Drives each step of the two-player handshake over PvPPlayConnection. Each public entry point
 * calls StopProcess, stores a new coroutine in _processing and returns it. That coroutine either
 * sends a command with PingPong and waits for the matching acknowledgement, or registers a
 * ListenOneShoot handler and answers with Game once it fires. Every wait loop polls a local flag
 * set by those callbacks and also ends as soon as _state is no longer Online. The error handlers
 * call DisconnectOpponent when the server reports the rival offline. Listeners are unsubscribed
 * after each wait, however it ended.
 */
using System;
using System.Collections;

using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.PvPs
{
  public class Online : Opponent
  {
    internal Online()
    {
    }

    override public IEnumerator SendInitiativeMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
    {
      Debug.Log("[PvP] バトル情報をゲストに送信\nplayServer.IsAlive:" + playServer.IsAlive);

      // StopProcess runs before _processing is replaced; the new coroutine is returned for the
      // caller to run.
      StopProcess();
      _processing = _SendInitiativeMessage(playServer, message, callback);
      return _processing;
    }

    private IEnumerator _SendInitiativeMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
    {
      bool waiting = true;
      // Sends INITIATIVE with the message and waits for ACCEPT_INITIATIVE; both the success and
      // the error handler only clear waiting, so the step continues either way.
      playServer.PingPong(CommandType.INITIATIVE, CommandType.ACCEPT_INITIATIVE, message,
        (JSONNode json, string longText) =>
        {
          waiting = false;
        },
        (string error) =>
        {
          // Only this exact error string leads to DisconnectOpponent; any other error just ends
          // the wait and the step goes on as if acknowledged.
          if (error == "errors.play.offline.rival")
          {
            Debug.Log("[PvP] 相手が切断しPvP開始情報の送信に失敗したのでAIに切り替える");
            DisconnectOpponent(playServer);
          }
          waiting = false;
        },
        null,
        int.MaxValue,
        3);

      // Ends on a reply, on an error, or once _state is no longer Online.
      while (waiting && (_state is Online))
      {
        yield return null;
      }

      // Removes the acknowledgement listener whichever way the wait ended.
      playServer.UnSubscribe(CommandType.ACCEPT_INITIATIVE);

      callback();
    }

    override public IEnumerator AcceptInitiativeMessage(PvPPlayConnection playServer
                                                       , Action<PvPInfoMessage> callback
                                                       , Action callback_disconnectOpponent)
    {
      Debug.Log("[PvP] ホストからバトル情報をまつ\nplayServer.IsAlive:" + playServer.IsAlive);

      StopProcess();
      _processing = _AcceptInitiativeMessage(playServer, callback, callback_disconnectOpponent);
      return _processing;
    }

    private IEnumerator _AcceptInitiativeMessage(PvPPlayConnection playServer
                                                    , Action<PvPInfoMessage> callback
                                                    , Action callback_disconnectOpponent)
    {
      bool waiting = true;
      // The handler validates the host's payload: a missing battleNo, initiative or deck node
      // throws, and so does an empty battleNo or initiative value.
      playServer.ListenOneShoot(CommandType.INITIATIVE, (JSONNode message, string longText) =>
      {
        JSONNode initiative = message["initiative"];
        JSONNode hostDeck = message["deck_host"];
        JSONNode guestDeck = message["deck_guest"];
        JSONNode battleNo = message["battleNo"];
        JSONNode stageId = message["stageAssetID"];
        JSONNode boardId = message["boardId"];

        if (battleNo == null) throw new Exception("battleNo is null.");
        if (initiative == null) throw new Exception("initiative is null.");

        if (hostDeck == null) throw new Exception("invalid deck_host value.");
        if (guestDeck == null) throw new Exception("invalid deck_guest value.");

        if (string.IsNullOrEmpty(battleNo.Value)) throw new Exception("invalid battleNo value.");
        if (string.IsNullOrEmpty(initiative.Value)) throw new Exception("invalid initiative value.");

        // An empty stage or board id logs an error and releases the wait without invoking
        // callback; the steps after the loop still run, and while Online they still acknowledge.
        if (string.IsNullOrEmpty(stageId))
        {
          Debug.LogError("stage asset Id is null or empty");
          waiting = false;
          return;
        }

        if (string.IsNullOrEmpty(boardId))
        {
          Debug.LogError("board Id is null or empty");
          waiting = false;
          return;
        }

        callback(new PvPInfoMessage()
        {
          _battleNo = battleNo.Value,
          _initiativeOwner = initiative.Value,
          _deckHost = hostDeck,
          _deckGuest = guestDeck,
          _stageAssetId = stageId,
          _boardId = boardId
        });

        waiting = false;
      },
      int.MaxValue);

      while (waiting && (_state is Online))
      {
        yield return null;
      }

      playServer.UnSubscribe(CommandType.INITIATIVE);

      // A BUSY state here means the wait ended because the rival dropped: the connection is
      // destroyed with a message, and the disconnect callback is called instead of an
      // acknowledgement.
      if (_state is BUSY)
      {
        playServer.Destroy("バトルが始まる前に\n相手が離脱しました。");
        if (callback_disconnectOpponent != null) callback_disconnectOpponent();
        yield break;
      }

      // The acknowledgement is sent only while still Online.
      if (_state is Online)
      {
        playServer.Game(CommandType.ACCEPT_INITIATIVE);
      }
    }

    override public IEnumerator SendPreparedBattle(PvPPlayConnection playServer, Action callback)
    {
      Debug.Log("[PvP] 準備完了をホストに送信\nplayServer.IsAlive:" + playServer.IsAlive);

      StopProcess();
      _processing = _SendPreparedBattle(playServer, callback);
      return _processing;
    }

    private IEnumerator _SendPreparedBattle(PvPPlayConnection playServer, Action callback)
    {
      bool waiting = true;
      // Same send-and-wait pattern as _SendInitiativeMessage, but with no payload.
      playServer.PingPong(CommandType.PREPARED_BATTLE, CommandType.ACCEPT_PREPARED,
         (JSONNode json, string longText) =>
         {
           waiting = false;
         },
         (string error) =>
         {
           if (error == "errors.play.offline.rival")
           {
             Debug.Log("[PvP] 相手が切断しバトル準備完了の送信に失敗したのでAIに切り替える");
             DisconnectOpponent(playServer);
           }
           waiting = false;
         },
         null,
         int.MaxValue,
         3);
      while (waiting && (_state is Online))
      {
        yield return null;
      }

      playServer.UnSubscribe(CommandType.ACCEPT_PREPARED);

      if (callback != null) callback();
    }

    override public IEnumerator AcceptPreparedBattle(PvPPlayConnection playServer, Action callback)
    {
      Debug.Log("[PvP] ゲストから準備完了をまつ\nplayServer.IsAlive:" + playServer.IsAlive);

      StopProcess();
      _processing = _AcceptPreparedBattle(playServer, callback);
      return _processing;
    }

    private IEnumerator _AcceptPreparedBattle(PvPPlayConnection playServer, Action callback)
    {
      bool waiting = true;
      // The PREPARED_BATTLE payload is ignored; only its arrival matters.
      playServer.ListenOneShoot(CommandType.PREPARED_BATTLE, (JSONNode message, string longText) =>
      {
        waiting = false;
      },
      int.MaxValue);

      while (waiting && (_state is Online))
      {
        yield return null;
      }

      playServer.UnSubscribe(CommandType.PREPARED_BATTLE);

      if (_state is Online)
      {
        playServer.Game(CommandType.ACCEPT_PREPARED);
      }

      // callback runs whether or not the guest answered, so the battle also goes on after a
      // disconnect.
      if (callback != null) callback();
    }

    override protected IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null)
    {
      Debug.Log("[PvP] ゲストに入力受付開始の許可を求める\nplayServer.IsAlive:" + playServer.IsAlive);

      bool waiting = true;

      // Asks the other side to allow the start of turn input and waits for ACCEPT_START_COUNT.
      playServer.PingPong(CommandType.LET_ME_START_TURN, CommandType.ACCEPT_START_COUNT,
         (JSONNode json, string longText) =>
         {
           waiting = false;
         },
         (string error) =>
         {
           if (error == "errors.play.offline.rival")
           {
             Debug.Log("[PvP] 相手が切断し入力開始の許可の送信に失敗したのでAIに切り替える");
             DisconnectOpponent(playServer);
           }
           waiting = false;
         },
         null,
         int.MaxValue,
         3);

      while (waiting && (_state is Online))
      {
        yield return null;
      }

      playServer.UnSubscribe(CommandType.ACCEPT_START_COUNT);

      // sccess is invoked after a reply, an error or a disconnect alike.
      if (sccess != null) sccess();
    }

    override protected IEnumerator AcceptStartInput(PvPPlayConnection playServer)
    {
      Debug.Log("[PvP] ホストに入力受付開始を許可する\nplayServer.IsAlive:" + playServer.IsAlive);

      bool waiting = true;

      Debug.Log("[PvP] 相手からのターン開始を待つ ");

      playServer.ListenOneShoot(CommandType.LET_ME_START_TURN, (JSONNode json, string longText) =>
      {
        Debug.Log("[PvP] 相手からのターン開始を受け取った");
        waiting = false;
      },
      int.MaxValue);

      while (waiting && (_state is Online))
      {
        yield return null;
      }

      playServer.UnSubscribe(CommandType.LET_ME_START_TURN);

      // The waiting indicator is hidden however the loop ended, including a disconnect.
      PlayerUI.Instance.HideWaitingOpponent();

      if (_state is Online)
      {
        Debug.Log("[PvP] ターン開始を受け取ったことを通知");
        playServer.Game(CommandType.ACCEPT_START_COUNT);
      }
    }

    override protected IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd)
    {
      Debug.Log("[PvP] ゲストに駒配置を通知する\nplayServer.IsAlive:" + playServer.IsAlive);

      bool waiting = true;
      // The payload is cmd.PlaceInfo; AcceptPutPiece on the receiving side reads col, row and
      // pieceID from the message.
      playServer.PingPong(CommandType.PLACED_PIECE, CommandType.ACCEPT_PLACED, cmd.PlaceInfo,
        (JSONNode json, string longtext) =>
        {
          waiting = false;
        },
        (string error) =>
        {
          if (error == "errors.play.offline.rival")
          {
            Debug.Log("[PvP] 相手が切断し駒配置の送信に失敗したのでAIに切り替える");
            DisconnectOpponent(playServer);
          }
          waiting = false;
        },
        null,
        int.MaxValue,
        3);
      while (waiting && (_state is Online))
      {
        yield return null;
      }

      playServer.UnSubscribe(CommandType.ACCEPT_PLACED);

      // A state other than Online means the piece stands without acknowledgement.
      if (_state is Online)
      {
        playServer.AddOutputHistory(string.Empty, "駒配置が受諾された");
      }
      else
      {
        playServer.AddOutputHistory(string.Empty, "相手の応答がないので承諾なしに駒配置");
      }
    }

    override protected IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd)
    {
      Debug.Log("[PvP] ホストの駒配置を受け付ける\nplayServer.IsAlive:" + playServer.IsAlive);

      Debug.Log("[PvP] 相手の駒配置を待つ");

      bool IsReceivedPlace = false;
      bool IsOpponentTimeout = false;
      Action opLocation = null;

      // The handler only records the move; opLocation runs after the wait and after both listeners
      // are removed.
      playServer.ListenOneShoot(CommandType.PLACED_PIECE, (JSONNode json, string longText) =>
      {
        /// 受信まで処理を遅延させる必要があるので登録処理を別メソッドにしつつデリゲートで包む
        opLocation = () =>
        {
          /// 駒を配置してよいかチェックして任意の処理を実行できるメソッド
          playServer.Game(CommandType.ACCEPT_PLACED, () =>
          {
            placeCmd.Place(json["col"].AsInt, json["row"].AsInt, json["pieceID"].Value);
          }, null);
        };

        IsReceivedPlace = true;
      },
      int.MaxValue);

      // An opponent timeout may carry an auto-placed piece; without pieceID the deferred action
      // places nothing, and the HasCommand check below decides what follows.
      playServer.ListenOneShoot(CommandType.I_TIME_OUT, (JSONNode json, string longText) =>
      {
        opLocation = () =>
        {
          if (json["pieceID"] != null)
          {
            placeCmd.Place(json["col"].AsInt, json["row"].AsInt, json["pieceID"].Value);
          }
        };

        IsOpponentTimeout = true;
      },
      int.MaxValue);

      ThinkingDisplay.Instance.Show();

      long now = DateTime.Now.Ticks;
      int endtime = PvPConstants.TURN_TIME + 5;
      long diff = 0;

      // Stops on either message, or once more than endtime whole seconds have passed: with endtime
      // 35 the loop runs until 36 s have elapsed, because diff is truncated to seconds.
      while (!IsReceivedPlace && !IsOpponentTimeout && diff <= endtime)
      {
        /// ターン開始からの経過時間
        diff = DateTime.Now.Ticks - now;

        // The gauge drains linearly over endtime seconds: with endtime 35, after 7 s Value = 1 -
        // 7000/35000 = 0.8.
        ThinkingDisplay.Instance.Value = 1f - ((diff / (float)TimeSpan.TicksPerMillisecond) / (float)(endtime * 1000f));

        diff = diff / TimeSpan.TicksPerSecond;

        yield return null;
      }

      ThinkingDisplay.Instance.Reset();

      playServer.UnSubscribe(CommandType.PLACED_PIECE);
      playServer.UnSubscribe(CommandType.I_TIME_OUT);

      // At most one deferred placement runs; if both messages arrived, the handler that ran last
      // set opLocation.
      if (opLocation != null) opLocation();

      // Arrival of PLACED_PIECE counts as received even if I_TIME_OUT also arrived.
      if (IsReceivedPlace)
      {
        playServer.AddOutputHistory(string.Empty, "相手の駒配置を受信した");
      }
      else
      {
        playServer.AddOutputHistory(string.Empty, "相手タイムアウト");
        // Reached on an I_TIME_OUT message, or when the local wait expired with neither message.
        placeCmd.IsTimeout = true;

        // This covers both a local expiry and an I_TIME_OUT without pieceID; in either case no
        // command exists and DisconnectOpponent is called.
        if (!placeCmd.HasCommand)
        {
          /// おいていないのにタイムアウトになった
          DisconnectOpponent(playServer);
        }
      }
    }

    override protected IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout)
    {
      Debug.Log("[PvP] タイムアウトを通知する\nplayServer.IsAlive:" + playServer.IsAlive);

      yield return null;

      playServer.AddOutputHistory(string.Empty, "自分タイムアウトで自動駒配置");
      if (timeout != null)
      {
        // A command with HasCommand sends its PlaceInfo along with I_TIME_OUT, so the other side's
        // AcceptPutPiece can place the same piece. Otherwise a bare I_TIME_OUT is sent and nothing
        // is placed there.
        IPlaceCommand cmd = timeout();
        if (cmd != null && cmd.HasCommand)
        {
          playServer.Game(CommandType.I_TIME_OUT, cmd.PlaceInfo, string.Empty);
          yield break;
        }
      }
      playServer.Game(CommandType.I_TIME_OUT);
    }
  }
}
