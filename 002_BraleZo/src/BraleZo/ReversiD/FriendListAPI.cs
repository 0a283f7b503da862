/*
 * Fetches the friend list from "/friend/list" and parses it into a MutableFriendListModel. The
 * model is marked with ChangeIsFriend(true) before it goes to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendListAPI : AppAPI
	{
		private System.Action<AppAPI, MutableFriendListModel> mSucceedCallback;
		public FriendListAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/list";
		}
		public void RegisterCallback(System.Action<AppAPI, MutableFriendListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				MutableFriendListModel model = new MutableFriendListModel(node);
				// FriendRequestListAPI builds the same model type without this call, so this flag
				// is what sets this list apart from the request list.
				model.ChangeIsFriend(true);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
