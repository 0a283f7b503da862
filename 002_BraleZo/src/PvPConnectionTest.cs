/*
 * Logs in as one of two fixed users chosen by a GUI button, as host or as guest, then connects to
 * the live and play servers and meets in a room. Start sets the server subdomains and runs
 * Session, Live, Play and Room in order. Session and Live wait until OnGUI sets userId. The
 * session token from Session feeds Live and Play, and the guest's Room step uses the RoomId that
 * Live obtained.
 */
using UnityEngine;
using System.Collections;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Bridge;

public class PvPConnectionTest : MonoBehaviour {

    /// <summary>
    /// Zero means no role has been chosen yet. OnGUI shows the buttons only while it is zero, and
    /// the coroutines poll it.
    /// </summary>
    ulong userId;
    ImmutableSessionModel session;
	PvPLiveConnection live;
	PvPPlayConnection play;

    bool isHost = false;

    void OnGUI()
    {
        // The styles are rebuilt on every GUI pass, with font sizes scaled by screen height: on a
        // 1920-high screen the button font is round(57.6) = 58.
        var subStyle = new GUIStyle(GUI.skin.label);
        subStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.022f);

        var blockStyle = new GUIStyle(GUI.skin.textArea);
        blockStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.03f);

        var nameStyle = new GUIStyle(GUI.skin.textArea);
        nameStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.017f);
        nameStyle.normal.textColor = Color.white;
        nameStyle.richText = true;

        var buttonStyle = new GUIStyle(GUI.skin.button); 
        buttonStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.03f);
        buttonStyle.normal.textColor = Color.white;

        if (userId == 0)
        {
            // Setting userId hides these buttons on the next pass and releases the coroutines that
            // are waiting on it.
            if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height * 0.1f), "ホストになる", buttonStyle))
            {
                isHost = true;
                userId = 166913;
            }

            if (GUI.Button(new Rect(0, Screen.height * 0.1f, Screen.width, Screen.height * 0.1f), "ゲストになる", buttonStyle))
            {
                isHost = false;
                userId = 167137;
            }

            GUI.Label(new Rect(10, Screen.height * 0.21f, Screen.width, Screen.height * 0.1f), "ホストになる場合は相手がゲストになってからタップ", subStyle);
        }

    }

	void Start()
	{
        // Each subdomain becomes the prefix plus its name, such as "qa1-api". They are assigned
        // before UpdateAPIModeInstance is called.
        var p = "qa1-";
        ApplicationSettings.ApiSubDomain = p + "api";
        ApplicationSettings.MatchSubDomain = p + "match";
        ApplicationSettings.ExtSubDomain = p + "ext";
        
        ApplicationSettings.UpdateAPIModeInstance();

        // The four steps are chained in order, and Live and Play read the session field that
        // Session assigns at its end.
        StartCoroutine(Routine.Serial(Session(), Live(), Play(), Room()));

    }

    void OnDisconnectPlayer(object sender, DisconnectPlayerEventArgs e)
    {
        Debug.LogError("自分切断");
    }

    IEnumerator Session()
    {
        while (userId == 0) yield return null;

        var waiting = true;

        // The success callback clears waiting, and the error callback goes to Debug.LogError.
        new LoginHelper().RetrieveSessionWithUserId((long)userId, () =>
        {
            waiting = false;
        }, Debug.LogError);

        while (waiting) yield return null;

        Debug.Log("[PvP] session ok");

        // サーバーに接続して通信開始するまで
        session = UserManager.Instance.Session;

        APIProxy.Initialize(session);
    }

	IEnumerator Live()
	{
        while (userId == 0) yield return null;

		live = new PvPLiveConnection();

        live.Connect(UserManager.Instance.Session.LiveServer, session.Session, userId, true, 10, 11);
        

		while (!live.AuthSucceed) yield return null;
        Debug.Log("[PvP] connected live server");

        // A guest stays on the live server until the host's invite arrives, while the host leaves
        // right after authenticating.
        if (!isHost)
        {
            while (!live.InvitedFromHost) yield return null;
        }

        live.Leave();
	}

	IEnumerator Play()
	{
		play = new PvPPlayConnection();

        play.Connect("ws://203.0.113.10:80/play", session.Session, userId);

		// On a disconnect, the handler only logs.
		play.DisconnectPlayerHandler += OnDisconnectPlayer;

		while (!play.AuthSucceed ) yield return null;
    }

    /// <summary>
    /// The host creates a room naming the guest button's user id, then waits first for its own
    /// entry and then for the opponent. The guest instead enters the RoomId obtained during Live.
    /// </summary>
    IEnumerator Room()
    {
        if (isHost)
        {

            play.CreateRoom("167137", "FD", "1");

            while (!play.EnteredRoomAsHost) yield return null;
            Debug.Log("[PvP] 相手の入室を待つ");

            while (!play.ComeinOpponent) yield return null;
            Debug.Log("[PvP] 相手が入室をした");
        }
        else
        {
            play.EnterRoom(live.RoomId);

            while (!play.EnteredRoomAsGuest) yield return null;
            Debug.Log(string.Format("[PvP] {0}に入室した", live.RoomId));
        }
    }

}
