/*
 * Event data for SakashoTokenExpiredEvent, carrying the failed API instance and its server error.
 */
using System;

public class SakashoTokenExpiredEventArgs : EventArgs {
	
	public SakashoTokenExpiredEventArgs (AppAPI api, APIError apiError) {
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
