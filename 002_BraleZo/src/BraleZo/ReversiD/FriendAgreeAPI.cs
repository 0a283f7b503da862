/*
 * Accepts a pending friend request, identified by its request number, through "/friend/agree". On
 * success it builds the new friend's model and a before/after friend count from the "curr_friend"
 * part of the response, and passes both to the callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendAgreeAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableFriendModel, ImmutableBeforeAfterModel<int>> mSucceedCallback;
		public FriendAgreeAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/agree";
		}
		public void RegisterCallback(System.Action<AppAPI, ImmutableFriendModel, ImmutableBeforeAfterModel<int>> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(string friendNo)
		{
			mRequestData["friend_request_no"] = friendNo;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				ImmutableFriendModel model = new ImmutableFriendModel(node);
				// 0 is the default value passed along with the "curr_friend" key; the friend count
				// is read from the same response node as the friend model.
				var friendCount = new ImmutableBeforeAfterModel<int>(node, "curr_friend", 0);
				mSucceedCallback(this, model, friendCount);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
