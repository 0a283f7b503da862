/*
 * Drives two simulated PvP players, a host and a guest, through login, connections, room setup,
 * battle start and recovery calls, so disconnect and result paths can be triggered from on-screen
 * buttons. PvPPlayerMock keeps each player's session, live and play connections and battle number
 * between calls. Its coroutines wait by yielding each frame until a server callback or connection
 * flag changes. PvPRecoveryMain builds one mock per side, each holding the other's id, and on a
 * button press chains these coroutines into one task. Session must run before the calls that use
 * the session, and GetUserData before Regist, because each later call reads state the earlier one
 * stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Helpers;

using TouchScript.Gestures;

/// <summary>
/// One player's side of the match. The host never opens a live connection, so the host's paths
/// through Play and Room never read live.
/// </summary>
public class PvPPlayerMock {

    readonly ulong userId;
    readonly ulong opponentId;
    readonly bool isHost;

    /// <summary>
    /// Cached by Session; once set, later Session calls return at once without logging in again.
    /// </summary>
    ImmutableSessionModel session;
    /// <summary>
    /// Set only for the guest, by Live; the guest reads the host's invite and the room id from it.
    /// </summary>
    PvPLiveConnection live;
    PvPPlayConnection play;
    /// <summary>
    /// Filled by GetUserData from the server's pvp_battle_no field; Regist throws while it is
    /// empty.
    /// </summary>
    string battleNo;
    string liveURL;

    /// <summary>
    /// Match type code: CreateRoom gets it as text and BattleStart parses it into PvPReadyType,
    /// where Enum.Parse throws if no member has this name.
    /// </summary>
    const string pvptype = "FD";

    public PvPPlayerMock (ulong userId, ulong opponentId, bool isHost) {
        this.userId = userId;
        this.opponentId = opponentId;
        this.isHost = isHost;
    }

    public IEnumerator SessionThenLive () {
        return Routine.Serial(
            Session(),
            Live()
        );
    }

    /// <summary>
    /// The guest passes true to Play and first waits for the host's invite; the host goes straight
    /// to the play server.
    /// </summary>
    public IEnumerator StartBattleThenPlay () {
        return Routine.Serial(
            Play(!isHost),
            Room(),
            BattleStart()
        );
    }

    /// <summary>
    /// Same steps as StartBattleThenPlay, then closes the play connection right after the start
    /// request succeeds, so this side drops out of a running battle.
    /// </summary>
    public IEnumerator StartBattleThenAway () {
        return Routine.Serial(
            Play(!isHost),
            Room(),
            BattleStart(),
            ClosePlayServer()
        );
    } 
    
    public IEnumerator Session () {
        if (session != null) yield break;

        bool waiting = true;

        LoginHelper helper = new LoginHelper();
        // The error callback only logs, so a failed login leaves this coroutine yielding every
        // frame.
        helper.RetrieveSessionWithUserId((long)userId, () => {
            waiting = false;
        }, decodeBody => UnityEngine.Debug.LogError(decodeBody));

        while (waiting) yield return null;

        // The session is read back from UserManager.Instance after the callback, so the mock keeps
        // whatever session the login stored there.
        session = UserManager.Instance.Session;
        liveURL = UserManager.Instance.Session.LiveServer;
    }

    IEnumerator Live () {
        // The host gets no live connection; live stays null for it.
        if (isHost) yield break;

        live = new PvPLiveConnection(null);
        live.Connect(liveURL, session.Session, userId, true, 10, 11, null);

        while (!live.AuthSucceed)
            yield return null;
    }

    public IEnumerator Play (bool waitInviteAsHost) {
        if (waitInviteAsHost) { //ホストゲストの場合
             // The invite arrives over the live connection, so Live must already have run for this
             // player.
             while (!live.InvitedFromHost)
                yield return null;
        }

        // An empty string means the play server is not yet known; the loop below waits until the
        // opponent API callback fills it in.
        string playURL = string.Empty;

        PvPBattleOpponentAPI api = new PvPBattleOpponentAPI(session);
        api.RegisterCallback((sender, opponent) => {
            playURL = opponent.PlayServer;
        }, (sender, error) => {
            UnityEngine.Debug.LogError(error);
        });
        api.Send(userId.ToString(), false);

        while (string.IsNullOrEmpty(playURL))
            yield return null;

        play = new PvPPlayConnection((string)null);
        play.Connect(playURL, session.Session, userId, null);

        while (!play.AuthSucceed)
            yield return null;
    }

    IEnumerator Room () {
        // The host names the opponent's id when creating the room, then waits for two flags in
        // order: its own entry, then the opponent coming in.
        if (isHost) {
            play.CreateRoom(opponentId.ToString(), pvptype, "1", null, null);

            while (!play.EnteredRoomAsHost)
                yield return null;

            while (!play.ComeinOpponent)
                yield return null;
        }
        else {
            // The guest joins the room whose id arrived over its live connection.
            play.EnterRoom(live.RoomId, null, null);
            
            while (!play.EnteredRoomAsGuest)
                yield return null;
        }
    }

    IEnumerator BattleStart () {
        // waiting clears when the start request sent below succeeds.
        bool waiting = true;

        // The request below needs play.RoomId from Room: int.Parse throws unless it is numeric,
        // and opponentId is narrowed to int.
        PvPBattleStartAPI api = new PvPBattleStartAPI(session);
        api.RegisterCallback((api_, success) => {
            waiting = false;
        }, (api_, error) => {
            UnityEngine.Debug.LogError(error);
        });
        // The mock holds no deck: both sides start with deck 1, with no totals, trial decks or bonuses.
        api.Send((PvPReadyType)Enum.Parse(typeof(PvPReadyType), pvptype), 1, (int)opponentId, int.Parse(play.RoomId), 0,
                 1, 1, 0, 0, 0, 0, false, null, null, null, null, null, null, null, StaticData.Instance.AssetLastModified);
        
        while (waiting) yield return null;
    }
    public IEnumerator GetUserData () {
        // A battle number already fetched is kept, so repeated calls send no second request.
        if (!string.IsNullOrEmpty(battleNo)) yield break;
        if (session == null) throw new Exception("no session data");

        bool waiting = true;

        GetUserDataAPI api = new GetUserDataAPI(session, false);
        api.RegisterCallback2((sender, json) => {
            battleNo = json["pvp_battle_no"];
            waiting = false;
        }, (sender, error) => {
            UnityEngine.Debug.LogError(error);
        });
        api.Send();

        while (waiting) yield return null;
    }
    public IEnumerator Regist () {
        // The result callback sets waiting to false, so this coroutine finishes once the result
        // is accepted.
        bool waiting = true;

        if (session == null) throw new Exception("no session");
        if (string.IsNullOrEmpty(battleNo)) throw new Exception("no battleNO");

        // The result is always a win, with the numeric fields set to zero.
        var result = BattleResult.WIN;

        // APIProxy is set up through a static call, so it is given this mock's session each time
        // before the request.
        APIProxy.Initialize(session);
        APIProxy.API_PvPRegist(
            battleNo,
            result,
            false,
            0,
            0,
            0,
            false,
            null,
            (sender, bResultModel) => {
                UnityEngine.Debug.Log("[PvP] " + result);
                UnityEngine.Debug.Log("[PvP] " + bResultModel);
                // Closes the play connection once the result is accepted. Regist before
                // StartBattle... leaves play null, so there is nothing to close.
                if (play != null) play.Destroy(null);
                waiting = false;
            },
            (sender, e) => {
                UnityEngine.Debug.LogError(e);
            }
        );
        while (waiting) yield return null;
    }

    /// <summary>
    /// Sends the penalty expiate request and logs the result and rewards it returns; the error
    /// callback only logs.
    /// </summary>
    public IEnumerator PenaltyExpinate () {
        bool waiting = true;

        if (session == null) throw new Exception("no session");

        PvPBattlePenaltyExpiateAPI api = new PvPBattlePenaltyExpiateAPI(session);
        api.RegisterCallback((sender, result, rewards) => {
            UnityEngine.Debug.Log(string.Format("[PvP] result:{0}", result));
            UnityEngine.Debug.Log(string.Format("[PvP] rewards:{0}", rewards));
            
            waiting = false;
        }, (sender, error) => {
            UnityEngine.Debug.LogError(error);
        });
        api.Send();

        while (waiting) yield return null;
    }

    public IEnumerator Transition () {
        if (session == null) throw new Exception("no session");

        BattleTransition transition;

        // Polls the battle transition status. While it reports a friends or class-match
        // restriction, the loop waits 15 seconds and asks again with a new BattleTransition; any
        // other status, UNKNOWN included, ends the loop.
        while (true) {
            bool waiting = true;

            transition = new BattleTransition();
            TransitionStatus st = TransitionStatus.UNKNOWN;

            Action<TransitionStatus> c = (state) => {
                UnityEngine.Debug.LogError(state);
                st = state;
                waiting = false;
            };

            transition.GetStatus(session, c);

            while (waiting) yield return null;

            if (st == TransitionStatus.RESTRICTION_FRIENDS || st == TransitionStatus.RESTRICTION_CLASSMATCH) {
                waiting = false;

                // Waits by wall clock: a status read at 12:00:00 is followed by the next query at
                // 12:00:15 at the earliest.
                var next = DateTime.Now.AddSeconds(15);
                while (DateTime.Now < next)
                    yield return null;
            }
            else break;
        }
    }

    IEnumerator ClosePlayServer () {
        // With no play connection, because Play never ran, there is nothing to close.
        if (play == null) yield break;
        play.Destroy(null);
    }

    /// <summary>
    /// Reads the shared BattleTransition.Instance, so the value does not depend on which mock is
    /// asked.
    /// </summary>
    public double GetEndTime () {
        var tr = BattleTransition.Instance;
        return tr.BattleEndTimeEstimate;
    }
}

public class PvPRecoveryMain : MonoBehaviour {

    PvPPlayerMock host;
    PvPPlayerMock guest;

    /// <summary>
    /// The one scenario currently running; a new button press replaces it.
    /// </summary>
    Routine2 task;

    /// <summary>
    /// Stops the running task before starting the next, so two scenarios never drive the same mocks
    /// at once.
    /// </summary>
    void DoTask (Routine2 t) {
        if (task != null)
            task.Stop();

        task = t;
        StartCoroutine(task);
    }

    void OnGUI () {
        GUIStyle st = new GUIStyle(GUI.skin.label);
        // Font sizes scale with screen height: at 1080 pixels, 1080 × 0.022 = 23.76 rounds to 24.
        st.fontSize = Mathf.RoundToInt(Screen.height * 0.022f);

        GUIStyle textArea = new GUIStyle(GUI.skin.textArea);
        textArea.fontSize = Mathf.RoundToInt(Screen.height * 0.03f);

        GUIStyle logStyle = new GUIStyle(GUI.skin.textArea);
        logStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.017f);
        logStyle.normal.textColor = Color.white;
        logStyle.richText = true;

        GUIStyle butStyle = new GUIStyle(GUI.skin.button);
        butStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.03f);
        butStyle.normal.textColor = Color.white;

        // Buttons are 10% of the height each, with an extra 2% gap after the second and fourth; at
        // a height of 1000 they start at y = 0, 100, 220, 320, 440 and 540.
        float buttonY = 0f;

        if (GUI.Button(new Rect(0, buttonY, Screen.width, Screen.height * 0.1f), "両者離脱まで", butStyle)) {
            // Logins run one after another, but the battle steps run in parallel: the host's Room
            // waits for the opponent to come in, and the guest's Play waits for the host's invite,
            // so running them in sequence would leave the first one waiting forever.
            DoTask(Routine2.Serial(
                Routine2.Serial(
                    host.SessionThenLive(),
                    guest.SessionThenLive()
                ),
                Routine2.Parallel(
                    host.StartBattleThenAway(),
                    guest.StartBattleThenAway()
                ),
                Routine2.LogError("両者離脱")
            ));
        }

        buttonY += Screen.height * 0.1f;

        // Same setup, but only the host closes its play connection; the guest stays in the battle.
        if (GUI.Button(new Rect(0, buttonY, Screen.width, Screen.height * 0.1f), "ホストのみ離脱", butStyle)) {
            DoTask(Routine2.Serial(
                Routine2.Serial(
                    host.SessionThenLive(),
                    guest.SessionThenLive()
                ),
                Routine2.Parallel(
                    host.StartBattleThenAway(),
                    guest.StartBattleThenPlay()
                ),
                Routine2.LogError("ホストのみ離脱。ゲストはプレイ中")
            ));
        }

        buttonY += Screen.height * 0.12f;

        // Reports a result for the host alone: Session, then GetUserData for the battle number,
        // then Regist.
        if (GUI.Button(new Rect(0, buttonY, Screen.width, Screen.height * 0.1f), "ホストのみregist", butStyle)) {
            DoTask(Routine2.Serial(
                host.Session(),
                host.GetUserData(),
                host.Regist(),
                 Routine2.LogError("regist OK")
            ));
        }

        buttonY += Screen.height * 0.1f;

        if (GUI.Button(new Rect(0, buttonY, Screen.width, Screen.height * 0.1f), "ゲストのみregist", butStyle)) {
            DoTask(Routine2.Serial(
                guest.Session(),
                guest.GetUserData(),
                guest.Regist(),
                 Routine2.LogError("regist OK")
            ));
        }

        buttonY += Screen.height * 0.12f;

        // Fetches the battle number, then polls the transition status until no restriction is
        // reported.
        if (GUI.Button(new Rect(0, buttonY, Screen.width, Screen.height * 0.1f), "ホストでBattleTransition起動", butStyle)) {
            DoTask(Routine2.Serial(
                host.Session(),
                host.GetUserData(),
                Routine2.LogError("Transition"),
                host.Transition(),
                Routine2.LogError("試合中画面解除")
            ));
        }

        buttonY += Screen.height * 0.1f;

        if (GUI.Button(new Rect(0, buttonY, Screen.width, Screen.height * 0.1f), "ゲストでBattleTransition起動", butStyle)) {
            DoTask(Routine2.Serial(
                guest.Session(),
                guest.GetUserData(),
                guest.Transition(),
                Routine2.LogError("試合中画面解除")
            ));
        }

        float ypos = Screen.height - Screen.height * 0.1f;
        // The bottom 10% band shows the estimated battle end time, converted from Unix time.
        GUI.Label(new Rect(0, ypos, Screen.width, Screen.height * 0.1f), DateTimeUtils.FromUnixTime(host.GetEndTime()).ToString(), st);
    }

    void Start () {
        // Each mock's opponent id is the other's user id, so the host's room targets the guest and
        // the reverse.
        host = new PvPPlayerMock(112416, 112417, true);
        guest = new PvPPlayerMock(112417, 112416, false);
    }
}
