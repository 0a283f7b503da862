/*
 * Event data for AppMaintenanceEvent, carrying the API that hit maintenance and its error.
 */
using System;

public class APIAppMaintenanceEventArgs : EventArgs {
	
	public APIAppMaintenanceEventArgs (AppAPI api, APIError apiError) {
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
