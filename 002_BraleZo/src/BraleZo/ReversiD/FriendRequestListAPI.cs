/*
 * Fetches pending friend requests from "/friend/requestlist" and parses them with the same
 * MutableFriendListModel that the friend list uses.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendRequestListAPI : AppAPI
	{
		private System.Action<AppAPI, MutableFriendListModel> mSucceedCallback;
		public FriendRequestListAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/requestlist";
		}
		public void RegisterCallback(System.Action<AppAPI, MutableFriendListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				// Copies the "request" entries under the "friend" key so the shared list model can
				// read them. This changes the response node in place, and only when a callback is
				// registered.
				node["friend"] = node["request"];
				MutableFriendListModel model = new MutableFriendListModel(node);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
