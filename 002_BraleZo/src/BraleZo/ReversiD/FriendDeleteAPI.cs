/*
 * Removes a friend by numeric user id through "/friend/delete". Send stores the id in mUserId so
 * the success callback can report which user was removed, together with a before/after friend
 * count from "curr_friend".
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendDeleteAPI : AppAPI
	{
		/// <summary>
		/// Written by Send and read back in OnSucceed, because the id is not taken from the
		/// response.
		/// </summary>
		private UInt64 mUserId;

		private System.Action<AppAPI, UInt64, ImmutableBeforeAfterModel<int>> mSucceedCallback;
		public FriendDeleteAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/delete";
		}
		public void RegisterCallback(System.Action<AppAPI, UInt64, ImmutableBeforeAfterModel<int>> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(UInt64 userId)
		{
			mUserId = userId;
			mRequestData["user_id"] = mUserId.ToString();
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				var friendCount = new ImmutableBeforeAfterModel<int>(node, "curr_friend", 0);
				mSucceedCallback(this, mUserId, friendCount);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
