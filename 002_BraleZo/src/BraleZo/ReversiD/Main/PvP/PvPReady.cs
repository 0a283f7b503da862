/*
 * Runs the match-making handshake between two players on top of PvPReadyPlayer and reports each
 * stage through an event. AuthLive starts the guest chain, which waits for an invitation over the
 * live connection. Invite starts the host chain, which authenticates play, creates a room and
 * waits for acceptance. Whichever role the player ends up in stops the other chain. Both chains
 * then raise ConfirmDeckEvent, exchange deck numbers and finish in ReadyComplete. A per-frame
 * watcher reacts to opponent disconnects, and player failures come back through the constructor
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.PvP
{
/// <summary>
/// Raised by Reject when the opponent disconnects while the host is still waiting for acceptance.
/// The ids are read from the player after it has left play.
/// </summary>
public class PvPReadyOpponentRejectEventArgs : EventArgs
{
    public PvPReadyOpponentRejectEventArgs(string roomId, string opponentId)
    {
        RoomId = roomId;
        OpponentId = opponentId;
    }

    public string RoomId { get; private set; }
    public string OpponentId { get; private set; }

    public override string ToString()
    {
        return String.Format("[OpponentRejectEventArgs: \nRoomId = {0}, OpponentId = {1}]",
                             RoomId, OpponentId);
    }
}
/// <summary>
/// Raised by ExitOpponent only when the opponent disconnects after the ready process had started
/// and before it completed.
/// </summary>
public class PvPReadyOpponentLeaveEventArgs : EventArgs
{
    public PvPReadyOpponentLeaveEventArgs(string roomId, string opponentId)
    {
        RoomId = roomId;
        OpponentId = opponentId;
    }

    public string RoomId { get; private set; }
    public string OpponentId { get; private set; }

    public override string ToString()
    {
        return String.Format("[PvPReadyOpponentLeaveEventArgs: \nRoomId = {0}, OpponentId = {1}]",
                             RoomId, OpponentId);
    }
}
/// <summary>
/// Asks the guest side whether to take the invitation. The answer comes back through Accept.
/// </summary>
public class PvPReadyConfirmInviteEventArgs : EventArgs
{
    public PvPReadyConfirmInviteEventArgs(PvPReadyType type, ImmutablePvPBattleOpponentModel opponent)
    {
        PvPType = type;
        Opponent = opponent;
    }

    public PvPReadyType PvPType { get; private set; }
    public ImmutablePvPBattleOpponentModel Opponent { get; private set; }

    public override string ToString()
    {
        return String.Format("[ConfirmInviteEventArgs: \nPvPType = {0}, Opponent = {1}]",
                             PvPType, Opponent);
    }
}
/// <summary>
/// Opens deck selection on either side. BoardId is taken from the player at the moment the event is
/// raised.
/// </summary>
public class PvPReadyConfirmDeckEventArgs : EventArgs
{
    public PvPReadyConfirmDeckEventArgs(PvPReadyType type, ImmutablePvPBattleOpponentModel opponent, string boardId)
    {
        PvPType = type;
        Opponent = opponent;
        BoardId = boardId;
    }

    public PvPReadyType PvPType { get; private set; }
    public ImmutablePvPBattleOpponentModel Opponent { get; private set; }
    public string BoardId { get; private set; }
}
/// <summary>
/// Everything needed to start the game once both decks are known. MatchingTimeSeconds stays 0 for
/// any ready type not listed in ReadyComplete.
/// </summary>
public class PvPReadyCompleteEventArgs : EventArgs
{
    public PvPReadyCompleteEventArgs(Services.PvPPlayConnection play, PvPReadyType readyType, bool isHost, CardDeckModel ownDeck, CardDeckModel opponentDeck, ImmutablePvPBattleOpponentModel opponent, string boardId, double matchingTimeSeconds)
    {
        Play = play;
        ReadyType = readyType;
        IsHost = isHost;
        OwnDeck = ownDeck;
        OpponentDeck = opponentDeck;
        Opponent = opponent;
        BoardId = boardId;
        MatchingTimeSeconds = matchingTimeSeconds;
    }

    public Services.PvPPlayConnection Play { get; private set; }
    public bool IsHost { get; private set; }
    public CardDeckModel OwnDeck { get; private set; }
    public CardDeckModel OpponentDeck { get; private set; }
    public ImmutablePvPBattleOpponentModel Opponent { get; private set; }
    public string BoardId { get; private set; }
    public PvPReadyType ReadyType { get; private set; }
    public double MatchingTimeSeconds { get; private set; }

    public override string ToString()
    {
        return "[PvPReadyCompleteEventArgs]";
    }
}
public class PvPReadyAPIErrorEventArgs : EventArgs
{
    public PvPReadyAPIErrorEventArgs(string roomId, string opponentId, APIError apiError)
    {
        RoomId = roomId;
        OpponentId = opponentId;
        APIError = apiError;
    }

    public string RoomId { get; private set; }
    public string OpponentId { get; private set; }
    public APIError APIError { get; private set; }

    public override string ToString()
    {
        return String.Format("[PvPReadyAPIErrorEventArgs: \nRoomId = {0}, OpponentId = {1}, APIError = {2}]",
                             RoomId, OpponentId, APIError);
    }
}
/// <summary>
/// Message is never null when this is raised, because OnActionError raises it only for a non-null
/// display message.
/// </summary>
public class PvPReadyActionErrorEventArgs : EventArgs
{
    public PvPReadyActionErrorEventArgs(PvPReadyStatus status, string message)
    {
        Status = status;
        Message = message;
    }

    public PvPReadyStatus Status { get; private set; }
    public string Message { get; private set; }
}

public class PvPReady
{

    /// <summary>
    /// Each delegate starts as an empty lambda, so it can be invoked without a null check even when
    /// nobody has subscribed.
    /// </summary>
    private EventHandler<PvPReadyConfirmInviteEventArgs>    mConfirmInviteEvent    = (sender, e) => {};
    private EventHandler<PvPReadyOpponentRejectEventArgs>   mOpponentRejectEvent   = (sender, e) => {};
    private EventHandler<PvPReadyConfirmDeckEventArgs>      mConfirmDeckEvent      = (sender, e) => {};
    private EventHandler<PvPReadyOpponentLeaveEventArgs>    mOpponentLeaveEvent    = (sender, e) => {};
    private EventHandler<PvPReadyCompleteEventArgs>         mReadyCompleteEvent    = (sender, e) => {};
    private EventHandler<PvPReadyActionErrorEventArgs>      mActionErrorEvent      = (sender, e) => {};
    private EventHandler<PvPReadyAPIErrorEventArgs>         mAPIErrorEvent         = (sender, e) => {};


    /// <summary>
    /// The player reports failures through these two callbacks. The LiveStatusEvent subscription is
    /// removed only in Destroy.
    /// </summary>
    public PvPReady()
    {
        mPlayer = new PvPReadyPlayer((status, displayMessage) => {
            OnActionError(status, displayMessage);
        }, (apiError) => {
            OnAPIError(apiError);
        });
        // ライブのステータスを監視
        UserManager.Instance.LiveStatusEvent += OnLiveStatusChanged;
    }

    // 進行状態
    public bool RunningReadyProccess { get; private set; }

    // 対戦招待を承諾するかどうか確認処理
    public event EventHandler<PvPReadyConfirmInviteEventArgs> ConfirmInviteEvent {
        add { mConfirmInviteEvent += value; }
        remove { mConfirmInviteEvent -= value; }
    }

    // 対戦相手が対戦招待を拒否
    public event EventHandler<PvPReadyOpponentRejectEventArgs> OpponentRejectEvent {
        add { mOpponentRejectEvent += value; }
        remove { mOpponentRejectEvent -= value; }
    }

    // デッキ選択処理
    public event EventHandler<PvPReadyConfirmDeckEventArgs> ConfirmDeckEvent {
        add { mConfirmDeckEvent += value; }
        remove { mConfirmDeckEvent -= value; }
    }

    // 対戦相手が対戦待機解除
    public event EventHandler<PvPReadyOpponentLeaveEventArgs> OpponentLeaveEvent {
        add { mOpponentLeaveEvent += value; }
        remove { mOpponentLeaveEvent -= value; }
    }

    // 対戦準備完了で対戦開始できる時
    public event EventHandler<PvPReadyCompleteEventArgs> ReadyCompleteEvent {
        add { mReadyCompleteEvent += value; }
        remove { mReadyCompleteEvent -= value; }
    }

    // 対戦招待時のエラー処理
    public event EventHandler<PvPReadyActionErrorEventArgs> ActionErrorEvent {
        add { mActionErrorEvent += value; }
        remove { mActionErrorEvent -= value; }
    }

    // 対戦招待時のAPIエラー処理
    public event EventHandler<PvPReadyAPIErrorEventArgs> APIErrorEvent {
        add { mAPIErrorEvent += value; }
        remove { mAPIErrorEvent -= value; }
    }


    /// <summary>
    /// The host and guest chains can both run until one role is settled. The check routine watches
    /// for opponent disconnects.
    /// </summary>
    private Routine mHostRoutine;
    private Routine mGuestRoutine;
    private Routine mCheckStateRoutine;
    private PvPReadyPlayer mPlayer;


    /// <summary>
    /// Once this flag is set, every public action returns at once. Destroy sets it after calling
    /// Leave, because Leave itself is skipped when the flag is set.
    /// </summary>
    private bool mDestroy;
    public void Destroy()
    {
        if (mDestroy)
        {
            return;
        }
        Leave();

        UserManager.Instance.LiveStatusEvent -= OnLiveStatusChanged;
        mDestroy = true;
    }
    /// <summary>
    /// forcePlay is passed on as LeavePlay's second argument. StopAllRoutines also resets the
    /// player's retry counter.
    /// </summary>
    public void Leave(bool forcePlay = false)
    {
        if (mDestroy)
        {
            return;
        }
        RunningReadyProccess = false;
        StopAllRoutines();
        mPlayer.LeaveLive();
        mPlayer.LeavePlay(false, forcePlay);
    }

    // 自身が招待維持
    public void AuthLive()
    {
        if (mDestroy)
        {
            return;
        }
        // When live cannot be connected, everything is torn down instead of waiting for
        // invitations.
        if (!PvPReadyHelper.ConnectableLive)
        {
            Leave();
            return;
        }

        // Starts from scratch: earlier chains, the play connection and the retry count are
        // cleared, and the ready flag is reset before the guest chain begins.
        StopAllRoutines();
        mPlayer.LeavePlay(false, false);
        RunningReadyProccess = false;
        // Guest order: authenticate live and wait for an invitation, then leave live and enter the
        // host's room. Next the user confirms and the acceptance is sent, deck selection opens,
        // and the host's deck number, the own deck and the opponent deck are awaited. Only then is
        // the own deck number sent.
        mGuestRoutine = Routine.Serial(
            mPlayer.WaitAuthLiveAsGuest(),
            mPlayer.WaitInviteAsGuest(),
            Routine.Func(() => {
                RunningReadyProccess = true;
                mPlayer.LeaveLive();
                // Being host, or having no opponent, means the guest chain is not needed, so it
                // stops itself. Otherwise the host chain is stopped and the player stays a guest.
                if (mPlayer.IsHost || mPlayer.OpponentId == null)
                {
                    StopGuestRoutine();
                    return;
                }
                StopHostRoutine();
            }),
            mPlayer.RetrieveOpponent(),
            mPlayer.WaitAuthPlay(),
            mPlayer.WaitEnterRoomAsGuest(),
            mPlayer.WaitConfirmInviteStateAsGuest(),
            Routine.Func(() => {
                ConfirmInviteAsGuest();
            }),
            mPlayer.WaitConfirmAcceptAsGuest(),
            mPlayer.SendGameAcceptToHost(),
            Routine.Func(() => {
                ConfirmDeck();
                mPlayer.SetWaitingDeckStates();
            }),
            mPlayer.WaitOpponentDeckNo(),
            mPlayer.WaitOwnDeck(),
            mPlayer.WaitRetrieveOpponentDeck(),
            mPlayer.SendGameOwnDeckNo(),
            Routine.Func(() => {
                ReadyComplete();
            })
        );
        UnityUtils.StartCoroutine(mGuestRoutine);
        // CheckReadyState is called only here, so the watcher that also covers the host chain
        // exists only if AuthLive has run.
        CheckReadyState();
    }

    // 相手を招待
    // @res
    //     false: 招待処理中など(trueの場合のみ相手の応答でイベント発火: ReadyCompleteEvent or ErrorEvent)
    public bool Invite(ImmutablePvPBattleOpponentModel opponent, PvPReadyType pvpType, string boardId)
    {
        // Returns false without raising any event when destroyed, when play cannot be connected,
        // or when the player refuses to start the invite. Events follow only after a true result.
        if (mDestroy || !PvPReadyHelper.ConnectablePlay)
        {
            return false;
        }

        bool invited = mPlayer.StartInviteAsHost(opponent, pvpType);
        if (!invited)
        {
            return false;
        }

        RunningReadyProccess = true;
        // Host order: authenticate play, fix the board id, create the room, wait for acceptance
        // and open deck selection. It then waits for the own deck and sends its number before
        // waiting for the opponent's. This is the reverse of the guest, which waits for the host's
        // number first.
        mHostRoutine = Routine.Serial(
            mPlayer.WaitAuthPlay(),
            Routine.Func(() => {
                // If play authentication left this player as a guest, the host chain stops itself
                // here, before any room is created.
                if (mPlayer.IsHost)
                {
                    mPlayer.DecideBoardIdAsHost(boardId);
                }
                else
                {
                    StopHostRoutine();
                }
            }),
            mPlayer.WaitCreateRoomAsHost(),
            mPlayer.WaitAcceptInviteAsHost(),
            Routine.Func(() => {
                CompleteInvitationThenStartDeckSelection();
            }),
            mPlayer.WaitOwnDeck(),
            mPlayer.SendGameOwnDeckNo(),
            mPlayer.WaitOpponentDeckNo(),
            mPlayer.WaitRetrieveOpponentDeck(),
            Routine.Func(() => {
                ReadyComplete();
            })
        );
        UnityUtils.StartCoroutine(mHostRoutine);
        return true;
    }

    // 招待した対戦相手を非対戦に変更
    public void BattleToNPC(PvPReadyType pvpType, ImmutablePvPBattleOpponentModel opponent, string boardId)
    {
        if (mDestroy)
        {
            return;
        }
        StopHostRoutine();
        RunningReadyProccess = true;
        // There are no authentication, room or acceptance steps. The board id is set before
        // StartInviteAsHost, deck selection opens at once, and the opponent deck comes from
        // WaitOpponentDeckToNPC instead of a deck-number exchange.
        mHostRoutine = Routine.Serial(
            Routine.Func(() => {
                mPlayer.DecideBoardIdAsHost(boardId);
                mPlayer.StartInviteAsHost(opponent, pvpType);
                CompleteInvitationThenStartDeckSelection();
            }),
            mPlayer.WaitOwnDeck(),
            mPlayer.WaitOpponentDeckToNPC(),
            Routine.Func(() => {
                ReadyComplete();
            })
        );
        UnityUtils.StartCoroutine(mHostRoutine);
    }

    /// <summary>
    /// Called once the host side has its opponent. Live is left and the guest chain is stopped, so
    /// only the host chain goes on into deck selection.
    /// </summary>
    private void CompleteInvitationThenStartDeckSelection()
    {
        mPlayer.LeaveLive();
        StopGuestRoutine();

        ConfirmDeck();
        mPlayer.SetWaitingDeckStates();
    }

    // 招待を承認/拒否
    public void Accept(bool accepted)
    {
        // Valid only while the player reports that it is waiting for the guest's confirmation.
        // Otherwise an error event with a display message is raised and nothing changes.
        if (mDestroy || !mPlayer.WaitingConfirmAcceptAsGuest)
        {
            OnActionError(PvPReadyStatus.ERRORS_INVALID_STATUS, "バトルの承諾に失敗しました。");
            return;
        }
        // Setting the accept state lets the guest chain move past its confirmation wait. Rejecting
        // tears everything down through Leave.
        if (accepted)
        {
            mPlayer.SetAcceptStateAsGuest();
        }
        else
        {
            // 拒否した場合
            Leave();
        }
	}

    // デッキを選択
    public void SetOwnDeck(CardDeckModel deck)
    {
        if (mDestroy)
        {
            return;
        }
        mPlayer.SetOwnDeck(deck);
    }


    private void ConfirmInviteAsGuest()
    {
        PvPReadyConfirmInviteEventArgs args = new PvPReadyConfirmInviteEventArgs(
            mPlayer.PvPType, mPlayer.Opponent);
        mConfirmInviteEvent(this, args);
    }

    // デッキ選択画面へ
    private void ConfirmDeck()
    {
        PvPReadyConfirmDeckEventArgs args = new PvPReadyConfirmDeckEventArgs(
            mPlayer.PvPType, mPlayer.Opponent, mPlayer.BoardId);
        mConfirmDeckEvent(this, args);
    }

    // 対戦決定したのでプレイ開始
    private void ReadyComplete()
    {
        // Stopping everything here also ends the disconnect watcher, so a disconnect after
        // completion is no longer handled by this class.
        StopAllRoutines();


        double matchingTimeSeconds = 0;


        // Only these four ready types carry the search helper's matching time. Any other type
        // reports 0.
        switch (mPlayer.PvPType)
        {
            case PvPReadyType.FN:
            case PvPReadyType.CM:
            case PvPReadyType.QU:
            case PvPReadyType.CS:
                matchingTimeSeconds = PvPSearchOpponentAPIHelper.MacthingTimeSeconds;
                break;
        }


        PvPReadyCompleteEventArgs args = new PvPReadyCompleteEventArgs(
            mPlayer.Play, mPlayer.PvPType, mPlayer.IsHost, mPlayer.OwnDeck, mPlayer.OpponentDeck,
            mPlayer.Opponent, mPlayer.BoardId, matchingTimeSeconds);
        mReadyCompleteEvent(this, args);
    }

    private void CheckReadyState()
    {
        mCheckStateRoutine = Routine.Serial(
            CheckDisconnectedOpponent()
        );
        UnityUtils.StartCoroutine(mCheckStateRoutine);
    }

    // 対戦相手の強制切断処理
    private void Reject()
    {
        // 確認ではなく、中断処理
        mPlayer.LeavePlay(true, false);
        // The player is forced out of play first, then AuthLive restarts the guest chain and the
        // watcher before the event is raised.
        AuthLive();

        PvPReadyOpponentRejectEventArgs args = new PvPReadyOpponentRejectEventArgs(
            mPlayer.RoomId, mPlayer.OpponentId
        );
        mOpponentRejectEvent(this, args);
    }
    // 対戦相手の強制切断処理
    private void ExitOpponent()
    {
        // Once the ready process has completed, a disconnect is ignored here.
        if (mPlayer.ReadyCompleted)
        {// 招待完了済
            return;
        }
        // 開始したかどうか
        bool processed = mPlayer.ReadyStarted;

        // 確認ではなく、中断処理
        mPlayer.LeavePlay(true, false);
        // ReadyStarted is read before LeavePlay, and the leave event fires only if the process had
        // started. Otherwise the player quietly goes back to waiting for invitations.
        AuthLive();

        if (!processed)
        {
            return;
        }

        // 対戦相手が離席.
        PvPReadyOpponentLeaveEventArgs args = new PvPReadyOpponentLeaveEventArgs(
            mPlayer.RoomId, mPlayer.OpponentId);
        mOpponentLeaveEvent(this, args);
    }

    private void OnLiveStatusChanged(object sender, Events.LiveStatusEventArgs args)
    {
        // Maintenance tears everything down. Any other live status change restarts the guest chain
        // from the beginning.
        if (args.IsLiveMaintenance)
        {
            Leave();
        }
        else
        {
            AuthLive();
        }
    }

    private void OnActionError(PvPReadyStatus status, string displayMessage)
    {
        StopAllRoutines();
        // With a message, recovery is left to the event's subscribers and only the event is
        // raised. Without one, a socket error leaves completely and any other status restarts live
        // authentication.
        if (displayMessage != null)
        {
            PvPReadyActionErrorEventArgs args = new PvPReadyActionErrorEventArgs(status, displayMessage);
            mActionErrorEvent(this, args);
        }
        else
        {// 追加処理無し
            if (status == PvPReadyStatus.SOCKET_ERROR)
            {
                Leave();
            }
            else
            {
                AuthLive();
            }
        }
    }

    // API系エラー処理
    private void OnAPIError(APIError apiError)
    {
        // All chains stop before the event is raised, so no step keeps running after an API
        // failure.
        StopAllRoutines();

        PvPReadyAPIErrorEventArgs args = new PvPReadyAPIErrorEventArgs(
            mPlayer.RoomId, mPlayer.OpponentId, apiError);
        mAPIErrorEvent(this, args);
    }

    private IEnumerator CheckDisconnectedOpponent()
    {
        for (;;)
        {
            // Polled once per frame. While the host still waits for acceptance, a disconnect
            // counts as a rejection and the loop ends. Otherwise ExitOpponent runs, and unless the
            // process had completed it starts a new watcher through AuthLive.
            if (mPlayer.Play.DisconnectedOpponent)
            {
                StopAllRoutines();
                if (mPlayer.WaitingAcceptInviteAsHost)
                {// 招待に応答がない場合（動かない場合に拒否する）
                    Reject();
                    yield break;
                }
                else
                {// 中断
                    ExitOpponent();
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Every full stop also resets the player's retry counter, so each restarted flow gets the
    /// whole retry budget.
    /// </summary>
    private void StopAllRoutines()
    {
        StopGuestRoutine();
        StopHostRoutine();
        StopCheckRoutine();

        mPlayer.ResetRetry();
    }
    /// <summary>
    /// Each Stop helper nulls its field after stopping, so calling it again does nothing.
    /// </summary>
    private void StopGuestRoutine()
    {
        if (mGuestRoutine != null)
        {
            mGuestRoutine.Stop();
            mGuestRoutine = null;
        }
    }
    private void StopHostRoutine()
    {
        if (mHostRoutine != null)
        {
            mHostRoutine.Stop();
            mHostRoutine = null;
        }
    }
    private void StopCheckRoutine()
    {
        if (mCheckStateRoutine != null)
        {
            mCheckStateRoutine.Stop();
            mCheckStateRoutine = null;
        }
    }

}
}
