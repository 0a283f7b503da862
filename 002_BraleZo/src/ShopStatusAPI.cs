/*
 * Asks for the shop status and wraps the whole JSON reply in a shop status model. RegisterCallback
 * must be called first so the OnSucceed override has a success handler to give it to.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class ShopStatusAPI : AppAPI
{
	private Action<AppAPI, MutableShopStatusModel> mSucceedCallback;

	public ShopStatusAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/shop/status";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, MutableShopStatusModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// Without a registered success handler the reply is discarded.
		if (mSucceedCallback != null)
		{
			MutableShopStatusModel model = new MutableShopStatusModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
