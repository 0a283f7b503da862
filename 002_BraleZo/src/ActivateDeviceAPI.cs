/*
 * Registers the device with the server using an activation token and passes the resulting session
 * to the success callback. It needs no session and still completes when a forced app update is
 * found.
 */
using UnityEngine;
using SimpleJSON;
using System;
using BraleZo.ReversiD.Models;

public class ActivateDeviceAPI : AppAPI {
	
	private Action<AppAPI, ImmutableSessionModel> mSucceedCallback;
	
	public ActivateDeviceAPI () : base() {
		mPath = "/auth/activatedevice";
		mIgnoreAppVersionUpdate = true;
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableSessionModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	/// <summary>
	/// Sends the device name, OS and model from SystemInfo; push_token is left out when the token
	/// is null.
	/// </summary>
	public void Send (string activateToken, string pushToken) {
		
		mRequestData["activate_token"] = activateToken;
		mRequestData["device_info"] = SystemInfo.deviceName;
		mRequestData["os_version"] = SystemInfo.operatingSystem;
		mRequestData["model"] = SystemInfo.deviceModel;
		
		if (pushToken != null) {
			mRequestData["push_token"] = pushToken;
		}
		
		Send();
	}

	#region Implement AppAPI

	/// <summary>
	/// The session model is built only when a success callback has been registered.
	/// </summary>
	protected override void OnSucceed (JSONNode node) {
		
		if (mSucceedCallback != null) {
			ImmutableSessionModel session = new ImmutableSessionModel(node);
			mSucceedCallback(this, session);
		}
	}

	protected override void OnFailure (APIError error) {
		
	}

	#endregion
}
