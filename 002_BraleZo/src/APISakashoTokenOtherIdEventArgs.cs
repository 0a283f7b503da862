/*
 * Event data for SakashoTokenOtherIdEvent, carrying the failed API instance and its server error.
 */
using System;

public class APISakashoTokenOtherIdEventArgs : EventArgs {
	
	public APISakashoTokenOtherIdEventArgs (AppAPI api, APIError apiError) {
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
