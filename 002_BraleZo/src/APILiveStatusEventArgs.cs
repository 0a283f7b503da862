/*
 * Event data for LiveStatusEvent, raised when the live-maintenance flag changes, with the sending
 * API.
 */
using System;

public class APILiveStatusEventArgs : EventArgs {

	public APILiveStatusEventArgs (bool isMaintenance, AppAPI api) {
		IsLiveMaintenance = isMaintenance;
		API = api;
	}

	public bool IsLiveMaintenance {
		get; 
		private set;
	}

	public AppAPI API {
		get;
		private set;
	}
}
