/*
 * Sends the device push token for an existing session. The constructor throws on a null session,
 * and the success callback receives only the API, not the reply data.
 */
using SimpleJSON;
using UnityEngine;
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

public class PushTokenAPI : AppAPI {
	
	private Action<AppAPI> mSucceedCallback;

	public PushTokenAPI (ImmutableSessionModel session) : base(session) {
		mPath = "/app/pushtoken";
	}
	
	public void RegisterCallback (Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	/// <summary>
	/// A null token still sends the request, only without a push_token field.
	/// </summary>
	public void Send (string pushToken) {
		if (pushToken != null) {
			mRequestData["push_token"] = pushToken;
		}
		Send();
	}

	#region Implement AppAPI

	protected override void OnSucceed (JSONNode node) {
		if (mSucceedCallback != null) {
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure (APIError error) {}

	#endregion
}
