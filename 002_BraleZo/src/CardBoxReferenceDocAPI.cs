/*
 * Fetches the text document for one card id and passes it to the callback as a plain string read
 * from the "document" field of the response.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;

public class CardBoxReferenceDocAPI : AppAPI
{
	/// <summary>
	/// Unlike its sibling requests, this one takes no session and calls the parameterless base
	/// constructor.
	/// </summary>
	public CardBoxReferenceDocAPI() : base()
	{
		mPath = "/cardbox/referencedoc";
		this.mAllowedPlainText = true;
	}
	
	public void Send(string cardId)
	{
		mRequestData ["card_id"] = cardId;
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}

	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			// string.Empty is passed as the fallback value for the "document" lookup.
			string information = AppModel.ParseJSONValue<string> (node, "document", string.Empty);
			mSucceedCallback (this, information);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, string> mSucceedCallback;
	private string mFlavorText;
}
