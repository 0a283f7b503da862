/*
 * Carries what AppAPI raises with AppUpdateEvent when its version check finds a forced update:
 * whether it is forced, whether it is the first official update, and a continuation action.
 */
using System;

public class APIAppUpdateEventArgs : EventArgs {

	public APIAppUpdateEventArgs (AppAPI api, bool isForce, bool isFirstOfficialUpdate, Action continueCallback) {
		API = api;
		IsForceUpdate = isForce;
		IsFirstOfficialUpdate = isFirstOfficialUpdate;
		ContinueCallback = continueCallback;
	}

	public AppAPI API {
		get;
		private set;
	}
	
	public bool IsFirstOfficialUpdate {
		get;
		private set;
	}
	
	public bool IsForceUpdate {
		get;
		private set;
	}
	
	public Action ContinueCallback {
		get;
		private set;
	}
}
