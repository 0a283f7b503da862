/*
 * Runs a two-device PvP handshake. OnGUI picks host or guest by setting userId and isHost. Start
 * then chains coroutines that log in, authenticate the live and play sockets, join a room, share
 * the battle number, start the battle and register a result. The steps pass state through fields:
 * session is used by every connection and API, live gives the guest its room id, and battleNo
 * flows from Ready into BattleStart and Regist. Most steps poll a flag that a callback clears,
 * yielding one frame at a time.
 */
using System;
using System.Collections;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using UnityEngine;
using SimpleJSON;

public class PvPConfrict : MonoBehaviour {
	/// <summary>
	/// Zero means no role has been chosen yet. Session and Live spin on it, and OnGUI draws the
	/// role buttons only while it stays zero.
	/// </summary>
	private ulong userId = 0;
	private ImmutableSessionModel session;
	private PvPLiveConnection live;
	private PvPPlayConnection play;
	private bool isHost = false;
	/// <summary>
	/// Set in Ready, from the ready API on the host or the READY_HOST message on the guest.
	/// BattleStart and Regist both read it.
	/// </summary>
	private string battleNo;

	void OnGUI()
	{
		var labelstyle = new GUIStyle(GUI.skin.label);
		// Font sizes scale with screen height. For example, 0.022 of a 1080-pixel screen is 23.76,
		// which rounds to 24.
		labelstyle.fontSize = Mathf.RoundToInt(Screen.height*0.022f);

		var tastStyle = new GUIStyle(GUI.skin.textArea);
		tastStyle.fontSize = Mathf.RoundToInt(Screen.height*0.03f);
		
		var jsonStyle = new GUIStyle(GUI.skin.textArea);
		jsonStyle.fontSize = Mathf.RoundToInt(Screen.height*0.017f);
		jsonStyle.normal.textColor = Color.white;
		jsonStyle.richText = true;
		
		var styleStyle = new GUIStyle(GUI.skin.button);
		styleStyle.fontSize = Mathf.RoundToInt(Screen.height*0.03f);
		styleStyle.normal.textColor = Color.white;

		if (userId == 0)
		{
			if ( GUI.Button (new Rect (0, 0, Screen.width , Screen.height*0.1f),"ホストになる",styleStyle ))
			{
				isHost = true;
				userId = 72456;
			}
			if ( GUI.Button (new Rect (0, Screen.height*0.1f, Screen.width , Screen.height*0.1f),"ゲストになる",styleStyle ))
			{
				isHost = false;
				userId = 74087;
			}
			GUI.Label(new Rect(10,Screen.height*0.21f,Screen.width,Screen.height*0.1f),"ホストになる場合は相手がゲストになってからタップ",labelstyle);
		}
	}

	void Start() {
		// The steps are listed in dependency order. Play needs session, the guest's Room needs
		// live.RoomId, and Ready needs play.
		StartCoroutine(
			Routine.Serial(
				Session(),
				Live(),
				Play(),
				Room(),
				Ready(),
				BattleStart(),
				Regist()
			)
		);
	}

	private IEnumerator Session() {
		while (userId == 0)
		{
			yield return null;
		}

		var waiting = true;
		var helper = new LoginHelper();
		helper.RetrieveSessionWithUserId(
			(long)userId,
			() => {
				waiting = false;
			},
			Debug.LogError
		);

		while (waiting) {
			yield return null;
		}

		// The session is read from UserManager after the success callback fires, not taken from
		// the callback itself.
		session = UserManager.Instance.Session;
		APIProxy.Initialize(session);
	}

	private IEnumerator Live() {
		while (userId == 0)
		{
			yield return null;
		}

		live = new PvPLiveConnection(null);
		live.Connect(
			"ws://203.0.113.10:10080/live",
			session.Session,
			userId,
			true,
			10,
			11
		);

		while (!live.AuthSucceed) {
			yield return null;
		}

		// Only the guest waits for an invitation, because Room needs live.RoomId. The host leaves
		// the live connection as soon as it is authenticated.
		if (!isHost)
		{
			while (!live.InvitedFromHost) {
				yield return null;
			}
		}

		live.Leave();
	}

	private IEnumerator Play() {
		play = new PvPPlayConnection(null);
		play.Connect(
			"ws://203.0.113.10:10080/play",
			session.Session,
			userId,
			null
		);

		while (!play.AuthSucceed) {
			yield return null;
		}
	}

	private IEnumerator Room() {
		// The host creates the room, then waits for its own entry and for the opponent. The guest
		// enters the room id received over the live connection.
		if (isHost) {
			play.CreateRoom(
				"74087",
				"FD",
				"1",
				null,
				null
			);

			while (!play.EnteredRoomAsHost) {
				yield return null;
			}

			while (!play.ComeinOpponent) {
				yield return null;
			}
		} else {
			play.EnterRoom(
				live.RoomId,
				null,
				null
			);

			while (!play.EnteredRoomAsGuest) {
				yield return null;
			}
		}
	}

	private IEnumerator Ready() {
		var waiting = true;
		// リクエスト送信処理
		if (isHost) {
			// On the host, the ready API returns battleNo, which is forwarded to the guest as a
			// READY_HOST command. waiting clears only once that send completes.
			var api = new PvPBattleReadyAPI(session);
			api.RegisterCallback(
				(AppAPI api_, ImmutablePvPBattleReadyModel success) => {
					battleNo = success.PvPBattleNo;
					var json = new JSONClass();
					json["battle_no"] = battleNo;
					play.Game(CommandType.READY_HOST, json, string.Empty, () => {
						waiting = false;
					}, Debug.LogError);
				},
				(AppAPI api_, APIError error) => {
					Debug.LogError(error);
				}
			);

			api.Send("FD","1","74087",play.RoomId);
		} else {
			// The guest learns battleNo from a one-shot READY_HOST listener before it calls the
			// accept API.
			play.ListenOneShoot(BraleZo.ReversiD.Services.CommandType.READY_HOST,
				(json, str) => {
				// battle_noを取得する為に呼び出し
					battleNo = (string)json["battle_no"];
					waiting = false;
				}
			);

			while (waiting) {
				yield return null;
			}

			// Reset so that the shared loop below waits for the accept response instead of ending
			// at once.
			waiting = true;
			var api = new PvPBattleReadyAcceptAPI(session);
			api.RegisterCallback(
				(AppAPI api_, ImmutablePvPBattleReadyAcceptModel success) => {
					waiting = false;
				},
				(AppAPI api_, APIError error) => {
					Debug.LogError(error);
				}
			);
			api.Send(battleNo);
		}

		while (waiting) {
			yield return null;
		}
	}

	private IEnumerator BattleStart() {
		var waiting = true;
		var api = new PvPBattleStartAPI(session);
		api.RegisterCallback(
			(AppAPI api_, ImmutablePvPBattleStartModel success) => {
				waiting = false;
			},
			(AppAPI api_, APIError error) => {
				Debug.LogError(error);
			}
		);
		api.Send(battleNo);

		while (waiting) {
			yield return null;
		}
	}

	private IEnumerator Regist() {
		return Routine2.Then(
			isHost? 0 : 15,
			Routine2.Func(() => {
				APIProxy.API_PvPRegist(
					battleNo,
					BattleResult.WIN,
					false,
					new System.Collections.Generic.List<string>(),
					new System.Collections.Generic.List<string>(),
					0,0,0,false,
					null,
					(AppAPI sender, ImmutableBattleResultModel bResultModel) => {
						Debug.Log("[PvP] " + BattleResult.WIN);
					}, (AppAPI sender, APIError e) => {
						Debug.LogError (e);
					}
				);
			})
		);
	}
}
