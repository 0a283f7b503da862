/*
 * Declines a pending friend request, identified by its request number, through "/friend/disagree".
 * The response is parsed as a friend model and passed to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendDisagreeAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableFriendModel> mSucceedCallback;
		public FriendDisagreeAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/disagree";
		}
		public void RegisterCallback(System.Action<AppAPI, ImmutableFriendModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(string friendNo)
		{
			// This is the same "friend_request_no" key that FriendAgreeAPI sends. It takes a
			// request number, not a user id.
			mRequestData["friend_request_no"] = friendNo;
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
