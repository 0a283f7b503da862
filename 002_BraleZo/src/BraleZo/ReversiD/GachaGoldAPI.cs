/*
 * Draws a gold gacha a given number of times through "/gacha/gold", a call flagged as a
 * transaction. Send keeps the gacha model in mGacha because the result model is built from that
 * gacha together with the response.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{	
	/// <summary>
	/// ゴールドガチャAPI
	/// </summary>
	public class GachaGoldAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableGachaResultModel> mSucceedCallback;
		/// <summary>
		/// Holds the gacha from the latest Send. OnSucceed pairs it with the response, and a later
		/// Send on the same instance replaces it.
		/// </summary>
		private ImmutableGachaModel mGacha;
		public GachaGoldAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/gacha/gold";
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
			mRequestData ["times"].AsInt = times;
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
