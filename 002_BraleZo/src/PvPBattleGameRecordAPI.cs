/*
 * Uploads a battle record to /pvpbattle/gamerecord as a battle number plus a JSON string, and
 * reports success with no payload. The constructor sets six inherited flags for this endpoint,
 * more than any other request in this group.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

public class PvPBattleGameRecordAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;

	public PvPBattleGameRecordAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/gamerecord";
		mUseSSL = true;
		mIsMathingAPI = true;
		mAllowedPlainText = true;
		mAllowedRequestPlainText = true;
		mIgnoreAppAPIEvent = true;
		mIgnoreAppVersionUpdate = true;
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string pvpBattleNo, string recordJSON)
	{
		mRequestData["pvp_battle_no"] = pvpBattleNo;
		// recordJSON is stored as a string value, so it is nested as text rather than as a JSON
		// object.
		mRequestData["record"] = recordJSON;

		Send();
	}
	
	protected override void OnSucceed(JSONNode node)
	{
		// The reply body is ignored; the callback receives only the API instance.
		if (mSucceedCallback != null) {
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
