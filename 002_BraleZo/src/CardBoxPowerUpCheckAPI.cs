/*
 * Asks the server whether a card can be powered up. Send stores the base card id and sends it, and
 * OnSucceed builds an ImmutablePowerUpCheckModel from that stored id plus the response node.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class CardBoxPowerUpCheckAPI : AppAPI
{
	public CardBoxPowerUpCheckAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/powerupcheck";
	}
	
	public void Send (string baseCardId)
	{
		this.mBaseCardId = baseCardId;
		
		mRequestData ["base_card_id"] = mBaseCardId;
		
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutablePowerUpCheckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}

	protected override void OnSucceed (SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The id comes from the field, not from the response, so it is whatever the latest
			// Send on this instance wrote.
			ImmutablePowerUpCheckModel  @checked = new ImmutablePowerUpCheckModel(mBaseCardId, node);
			mSucceedCallback (this, @checked);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, ImmutablePowerUpCheckModel> mSucceedCallback;
	private string mBaseCardId;
}
