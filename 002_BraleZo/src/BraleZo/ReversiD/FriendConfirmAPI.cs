/*
 * Posts a user's unique id to "/friend/confirm" and hands the response, parsed as an
 * ImmutableFriendModel, to the success callback. No result is kept on the instance; the model
 * exists only for the callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendConfirmAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableFriendModel> mSucceedCallback;
		public FriendConfirmAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/confirm";
		}
		public void RegisterCallback(System.Action<AppAPI, ImmutableFriendModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(string userUqId)
		{
			mRequestData["user_uqid"] = userUqId;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			// With no success callback registered, the response is dropped and no model is built.
			if (mSucceedCallback != null) {
				ImmutableFriendModel model = new ImmutableFriendModel(node);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
