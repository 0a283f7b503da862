/*
 * Sends a friend application to "/friend/apply" and passes the returned friend model to the
 * success callback. The target user can be given either as a numeric user id or as a string unique
 * id, and each is sent under its own key.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendApplyAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableFriendModel> mSucceedCallback;
		public FriendApplyAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/apply";
		}
		public void RegisterCallback(System.Action<AppAPI, ImmutableFriendModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void SendUserId(UInt64 userId)
		{
			// The 64-bit id is sent as its decimal string, so large values such as
			// 18446744073709551615 reach the server digit for digit.
			mRequestData["user_id"] = userId.ToString();
			Send();
		}

		public void SendUserUqId(string userUqId)
		{
			mRequestData["user_uqid"] = userUqId;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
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
