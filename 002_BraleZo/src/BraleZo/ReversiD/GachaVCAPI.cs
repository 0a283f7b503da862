/*
 * Draws a VC gacha through "/gacha/vc", a call flagged as a transaction. It sends the gacha id,
 * the number of draws, and the VC amount the gacha model says those draws cost. The gacha is kept
 * so the result model can be built from it and the response.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	/// <summary>
	/// VCガチャAPI
	/// </summary>
	public class GachaVCAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableGachaResultModel> mSucceedCallback;
		private ImmutableGachaModel mGacha;
		
		public GachaVCAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/gacha/vc";
			UseTransaction = true;
		}
		public void RegisterCallback(System.Action<AppAPI, ImmutableGachaResultModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(ImmutableGachaModel gacha, int times)
		{
			mGacha = gacha;
			mRequestData["gacha_id"] = gacha.Id;
			mRequestData["times"].AsInt = times;
			// The cost is worked out on the client by GetRequiredStarPiece for the same times
			// value sent above; for example, times 10 sends GetRequiredStarPiece(10).
			mRequestData["vc_count"].AsInt = gacha.GetRequiredStarPiece(times);
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				ImmutableGachaResultModel model = new ImmutableGachaResultModel(mGacha, node);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
