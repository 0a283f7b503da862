/// <summary>
/// Facebook app request action kinds and request states.
/// </summary>
public enum FBAppRequestActionType
{
	Send,
	AskFor,
	Turn,
	Undefined
}


public enum FBAppRequestState
{
	Pending,
	Deleted
}
