/*
 * Saves the friend sort order through "/friend/sort". The order string is kept in mSortOrder so
 * that on success the callback receives the value that was sent. The response body is not read.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class FriendSortAPI : AppAPI
	{
		private System.Action<AppAPI,string> mSucceedCallback;
		private string mSortOrder;
		public FriendSortAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/friend/sort";
		}
		public void RegisterCallback(System.Action<AppAPI, string> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(string sortOrder)
		{
			mSortOrder = sortOrder;
			// The explicit cast wraps the string in a JSON node before it is stored in the request
			// data.
			mRequestData["friend_sort_order"] = (JSONNode)mSortOrder;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback!=null) {
				mSucceedCallback(this, mSortOrder);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
