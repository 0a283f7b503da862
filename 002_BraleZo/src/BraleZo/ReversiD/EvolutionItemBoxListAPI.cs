/*
 * Asks "/evoitembox/list" for the evolution item box contents and turns a successful JSON response
 * into a MutableEvolutionItemBoxListModel for the registered success callback. Register callbacks
 * before sending; this class adds no request parameters of its own.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class EvolutionItemBoxListAPI : AppAPI
	{
		private System.Action<AppAPI, MutableEvolutionItemBoxListModel> mSucceedCallback;
		public EvolutionItemBoxListAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/evoitembox/list";
		}
		public void RegisterCallback(System.Action<AppAPI, MutableEvolutionItemBoxListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		protected override void OnSucceed(JSONNode node)
		{
			// The model is built only when a success callback is registered, so a response with no
			// listener is not parsed.
			if (mSucceedCallback != null) {
				MutableEvolutionItemBoxListModel model = new MutableEvolutionItemBoxListModel(node);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
