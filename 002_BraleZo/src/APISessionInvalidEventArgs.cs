/*
 * Event data for SessionInvalidEvent, carrying the failed API instance and its server error.
 */
using System;

public class APISessionInvalidEventArgs : EventArgs {
	
	public APISessionInvalidEventArgs (AppAPI api, APIError apiError) {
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
