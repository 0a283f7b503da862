/*
 * Event data for FirstPlayStatusEvent, holding the status read from a successful reply.
 */
using System;
using BraleZo.ReversiD.Common;

public class APIFirstPlayStatusEventArgs : EventArgs {
	
	public APIFirstPlayStatusEventArgs (FirstPlayStatus newStatus) {
		FirstPlayStatus = newStatus;
	}
	
	public FirstPlayStatus FirstPlayStatus {
		get;
		private set;
	}
}
