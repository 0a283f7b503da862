/*
 * Turns error strings from the PvP player's live and play steps into a PvPReadyStatus, then
 * decides for each step whether to retry it, renew the session first, or give up. Each Retry*
 * entry point parses the error with ToStatus and checks the shared RetryCount cap. It then either
 * schedules the player's own wait coroutine again after a delay or forwards the status to the
 * player's OnActionError. Only one retry chain is held at a time, because every new schedule and
 * every parse stops the previous chain and resets Status. Reset clears the counter, and Destroy
 * drops the player so OnActionError stops reporting.
 */
using System.Collections;
using UnityEngine;

using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.PvP
{

/// <summary>
/// 対戦エラーハンドラ.
/// </summary>
public class PvPErrorHelper
{

    public PvPErrorHelper(PvPReadyPlayer player)
    {
        mPlayer = player;
    }

    public PvPReadyStatus Status { get; private set; }

    /// <summary>
    /// Cap shared by every step until Reset: with RetryCount at 0 through 9 a retry is scheduled
    /// and counted, so ten retries run and the eleventh request is refused.
    /// </summary>
    private const int MAX_RETRY = 10;
    public int RetryCount { get; private set; }
    public bool IsMaxRetry
    {
        get {
            return RetryCount >= MAX_RETRY;
        }
    }
    public bool RequiredRetry
    {
        get {
            return !IsMaxRetry;
        }
    }

    /// <summary>
    /// The pending delay-then-retry chain, kept so Stop can cancel it before another one is
    /// scheduled.
    /// </summary>
    private Routine mRetryRoutine;
    private PvPReadyPlayer mPlayer;


    /// <summary>
    /// Stops any pending retry and releases the player. After this, OnActionError returns without
    /// reporting anything.
    /// </summary>
    public void Destroy()
    {
        Stop();
        mPlayer = null;
    }
    public void Reset()
    {
        RetryCount = 0;
        Stop();
    }

    /// <summary>
    /// Cancels any pending retry, then, below the cap, counts one attempt and starts a chain that
    /// waits delay seconds before running the given coroutine again. It returns null at the cap
    /// without reporting an error. Stop also sets Status back to UNKNOWN, so callers must read
    /// Status before calling this.
    /// </summary>
    public Coroutine Retry(IEnumerator retry, float delay = 3f)
    {
        Stop();
        if (IsMaxRetry)
        {
            Debug.LogError("リトライ失敗.\n");
            return null;
        }
        RetryCount++;
        Debug.LogWarning("リトライ数: " + RetryCount + ".\n");
        Debug.LogWarning(delay + "秒後にリトライ.\n");

        mRetryRoutine = Routine.Serial(
            Routine.Wait(delay),
            retry
        );
        return UnityUtils.StartCoroutine(mRetryRoutine);
    }

    /// <summary>
    /// A null error means no failure, so nothing is scheduled. The invalid-session statuses also
    /// count as session errors, so after leaving live they fall through to a new-session retry of
    /// live authentication.
    /// </summary>
    public Coroutine RetryAuthLive(string error)
    {
        if (error == null)
        {
            return null;
        }
        Debug.LogError("ライブ認証のリトライ.\n");

        ToStatus(error);
        if (IsMaxRetry)
        {
            Debug.LogError("最大回数リトライ.\n");
            return OnActionError();
        }
        if (IsSessionInvalid)
        {
            mPlayer.LeaveLive();
        }
        if (IsSocketError)
        {
            return Retry(mPlayer.WaitAuthLiveAsGuest());
        }
        if (IsSessionError)
        {//NoMemID/NoData_Session
            return RetryNewSession(mPlayer.WaitAuthLiveAsGuest());
        }
        return OnActionError();
    }
    public Coroutine RetryAuthPlay(string error)
    {
        if (error == null)
        {
            return null;
        }
        ToStatus(error);

        // Only the host gets this prefix. For a guest it stays null, and the player then receives
        // the status with no display message.
        string prefix = null;
        if (mPlayer.IsHost)
        {
            prefix = "招待に失敗しました。";
        }
        if (IsMaxRetry)
        {
            return OnActionError(prefix);
        }
        if (IsSessionInvalid)
        {
            mPlayer.LeavePlay(false, false);
        }
        if (IsSocketError)
        {
            return Retry(mPlayer.WaitAuthPlay());
        }
        if (IsSessionError)
        {//NoMemID/NoData_Session
            return RetryNewSession(mPlayer.WaitAuthPlay());
        }
        return OnActionError(prefix);
    }
    public Coroutine RetryCreateRoomAsHost(string error)
    {
        // ホスト側
        if (error == null)
        {
            return null;
        }
        ToStatus(error);

        string prefix = "招待できません。\n";
        if (IsMaxRetry)
        {
            return OnActionError(prefix + "ルームの作成に失敗しました。");
        }
        // Create errors and socket errors repeat room creation unchanged. Rival errors and invalid
        // session data are final and are reported with their own message. The remaining session
        // errors fall to the new-session retry below.
        switch (Status)
        {//RetryError
            case PvPReadyStatus.ERRORS_PLAY_CREATEERROR:
            case PvPReadyStatus.SOCKET_ERROR:
                return Retry(mPlayer.WaitCreateRoomAsHost());
            case PvPReadyStatus.ERRORS_PLAY_OFFLINE_RIVAL:
                return OnActionError(prefix + "相手は既にオフラインです。");
            case PvPReadyStatus.ERRORS_PLAY_INVALID_RIVAL:
                return OnActionError(prefix + "相手のユーザIDが正しくありません。");
            case PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA:
                return OnActionError(prefix + "ルームの作成に失敗しました。");
            default:
                break;
        }
        if (IsSessionError)
        {//NoMemID/NoData_Session
            return RetryNewSession(mPlayer.WaitCreateRoomAsHost());
        }
        return OnActionError(prefix + "ルームの作成に失敗しました。");
    }
    public Coroutine RetryEnterRoomAsGuest(string error)
    {
        // ゲスト側
        if (error == null)
        {
            return null;
        }
        ToStatus(error);

        if (IsMaxRetry)
        {
            return OnActionError();
        }
        // Only NOMEMID schedules a retry here, and every other status is reported. An
        // already-entered room is turned into OK before reporting, so the player receives OK
        // rather than the error.
        switch (Status)
        {
            case PvPReadyStatus.ERRORS_PLAY_AUTH_NOMEMID:
                return RetryNewSession(mPlayer.WaitEnterRoomAsGuest());
            case PvPReadyStatus.ERRORS_PLAY_AUTH_NODATA_SESSION:
            case PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA:
            case PvPReadyStatus.ERRORS_PLAY_INVALID_RIVAL:
            case PvPReadyStatus.ERRORS_PLAY_OFFLINE_RIVAL:
            case PvPReadyStatus.ERRORS_PLAY_CREATEERROR:
            case PvPReadyStatus.ERRORS_PLAY_INVALID_ROOMID:
            case PvPReadyStatus.ERRORS_PLAY_CLOSED_ROOM:
            case PvPReadyStatus.ERRORS_PLAY_OVERCOUNT_ROOM:
                break;
            case PvPReadyStatus.ERRORS_PLAY_ALREADYENTER_ROOM:
                // すでに指定ルームが作成済み=すでに先行の応答を受け取っている
                Status = PvPReadyStatus.OK;
                break;
            case PvPReadyStatus.SOCKET_ERROR:
                break;
        }
        return OnActionError();
    }

    public bool IsSocketError
    {
        get { return Status == PvPReadyStatus.SOCKET_ERROR; }
    }
    public bool IsSessionInvalid
    {
        get {
            return Status == PvPReadyStatus.ERRORS_LIVE_AUTH_INVALID_SESSIONDATA
                || Status == PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA;
        }
    }
    public bool IsSuccess
    {
        get { return Status == PvPReadyStatus.OK; }
    }
    public bool IsSessionError
    {// 再認証が必要なエラー
        get { return RequiredNewSession(Status); }
    }
    /// <summary>
    /// Takes any status, not only the current one. Both invalid-session-data statuses are included,
    /// so IsSessionInvalid always implies IsSessionError.
    /// </summary>
    public bool RequiredNewSession(PvPReadyStatus status)
    {
        return status == PvPReadyStatus.ERRORS_LIVE_AUTH_NOMEMID
            || status == PvPReadyStatus.ERRORS_LIVE_AUTH_NODATA_SESSION
            || status == PvPReadyStatus.ERRORS_PLAY_AUTH_NOMEMID
            || status == PvPReadyStatus.ERRORS_PLAY_AUTH_NODATA_SESSION
            || status == PvPReadyStatus.ERRORS_LIVE_AUTH_INVALID_SESSIONDATA
            || status == PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA;
    }

    /// <summary>
    /// Puts the server message into enum-name form, for example "errors.play.closed_room" becomes
    /// "ERRORS_PLAY_CLOSED_ROOM". SOCKET_ERROR is passed to ParseEnum as its default value.
    /// </summary>
    public PvPReadyStatus ToStatus(string message)
    {
        // Parsing a new error cancels any retry still pending for the previous one.
        Stop();

        if (message == null)
        {
            Status = PvPReadyStatus.UNKNOWN;
            return Status;
        }
        message = message.Replace(".", "_").ToUpper();
        PvPReadyStatus status =
            ReversiD.Models.AppModel.ParseEnum(message, PvPReadyStatus.SOCKET_ERROR);
        Debug.LogError("取得したエラー: " + status + "\n");
        Status = status;
        return Status;
    }

    private void Stop()
    {
        if (mRetryRoutine != null)
        {
            mRetryRoutine.Stop();
        }
        mRetryRoutine = null;
        Status = PvPReadyStatus.UNKNOWN;
    }

    /// <summary>
    /// Asks for a new session and yields once per frame until the completion callback clears the
    /// flag. The first callback argument is passed as null.
    /// </summary>
    private IEnumerator RetrieveNewSession()
    {
        bool waiting = true;
        Models.UserManager.Instance.RetrieveNewSession(null, () => waiting = false);
        while (waiting)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Works like Retry but renews the session between the delay and the retried step, with a
    /// two-second default delay. It shares RetryCount and the cap with Retry. Here the count is
    /// logged before it is incremented.
    /// </summary>
    private Coroutine RetryNewSession(IEnumerator retry, float delay = 2f)
    {
        Stop();
        if (IsMaxRetry)
        {
            Debug.LogError("これ以上リトライしない.\n");
            return null;
        }
        Debug.LogError("リトライ数: " + RetryCount);
        RetryCount++;

        mRetryRoutine = Routine.Serial(
            Routine.Wait(delay),
            RetrieveNewSession(),
            retry
        );
        return UnityUtils.StartCoroutine(mRetryRoutine);
    }


    /// <summary>
    /// Always returns null, so the Retry* methods can return it to mean that no coroutine was
    /// started. The connection hint is added only when there is a message and the status is
    /// SOCKET_ERROR.
    /// </summary>
    private Coroutine OnActionError(string displayMessage = null)
    {
        if (mPlayer == null)
        {
            return null;
        }
        if (displayMessage != null && IsSocketError)
        {
            displayMessage += "\nインターネット接続を確認してください。";
        }
        mPlayer.OnActionError(Status, displayMessage);
        return null;
    }

}
}
