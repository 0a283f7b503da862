/*
 * Event data for AccountBanEvent, carrying the failed API instance and its server error.
 */
using System;

public class APIAccountBanEventArgs : EventArgs {
	
	public APIAccountBanEventArgs (AppAPI api, APIError apiError) {
		API = api;
		APIError = apiError;
	}

	public AppAPI API {
		get;
		private set;
	}

	public APIError APIError {
		get;
		private set;
	}
}
