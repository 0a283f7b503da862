/*
 * Fetches the list of gachas from "/gacha/list" and parses it into a MutableGachaListModel for the
 * success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	/// <summary>
	/// ガチャ一覧取得
	/// </summary>
	public class GachaListAPI : AppAPI
	{
		private System.Action<AppAPI,MutableGachaListModel> mSucceedCallback;
		public GachaListAPI (BraleZo.ReversiD.Models.ImmutableSessionModel session) : base (session)
		{
			mPath = "/gacha/list";
			// This is the only API here that sets mAllowedPlainText. What the flag changes is
			// decided by the AppAPI base class.
			mAllowedPlainText = true;
		}
		public void RegisterCallback(System.Action<AppAPI,MutableGachaListModel> succeedCallback,System.Action<AppAPI,APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}

		protected override void OnSucceed (JSONNode node)
		{
			if(mSucceedCallback != null){
				// The model is built only when a success callback is registered.
				MutableGachaListModel model = new MutableGachaListModel(node);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure (APIError error)
		{
		}
	}
}
