/*
 * Fetches the bingo gacha status for one gacha id through "/gacha/bingostatus", a call flagged as
 * a transaction. The model built from the response goes to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD
{
	/// <summary>
	/// ビンゴガチャ取得API
	/// </summary>
	public class GachaBingoStatusAPI : AppAPI
	{
		private System.Action<AppAPI,ImmutableGachaBingoModel> mSucceedCallback;
		public GachaBingoStatusAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/gacha/bingostatus";
			UseTransaction = true;
		}
		public void RegisterCallback(System.Action<AppAPI,ImmutableGachaBingoModel> succeedCallback,System.Action<AppAPI,APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(string gachaId)
		{
			mRequestData["gacha_id"] = gachaId;
			Send();
		}
		protected override void OnSucceed (JSONNode node)
		{
			// Returns early when no success callback is registered, so the response is not parsed.
			if(mSucceedCallback == null ){
				return;
			}	
			// Unlike the other APIs here, the model comes from the static CreateIfExists instead
			// of a constructor, and its result is forwarded as is.
			ImmutableGachaBingoModel model = ImmutableGachaBingoModel.CreateIfExists(node);
			mSucceedCallback(this,model);
		}
		protected override void OnFailure (APIError error)
		{
		}
	}
}
