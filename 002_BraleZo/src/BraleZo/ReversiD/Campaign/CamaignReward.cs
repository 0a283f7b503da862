/*
 * Shows campaign reward dialogs one after another as a coroutine. Each child of the campaign JSON
 * becomes its own routine, and each routine waits until its dialog callback signals completion
 * before the next one starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Campaign
{
	public static class CamaignReward
	{
		/// <summary>
		/// リリアキャンペーン報酬 処理
		/// </summary>
		/// <returns>The reward task.</returns>
		/// <param name="campaign">Campaign.</param>
		public static IEnumerator LilliaRewardTask (JSONNode campaign)
		{
			// A null node, or one with no children, gives an empty routine rather than null.
			if (campaign == null || campaign.Childs == null) {
				return Routine2.Empty ();
			}

			return Routine2.Serial (campaign.Childs.Select (child => {
				return LilliaRewardDialog (child);
			}));
		}

		/// <summary>
		/// リリアキャンペーン報酬ダイアログ処理
		/// </summary>
		/// <returns>The reward dialog.</returns>
		/// <param name="json">Json.</param>
		static IEnumerator LilliaRewardDialog (JSONNode json)
		{
			// The first step yields one frame before any dialog is shown.
			yield return null;

			var campaign = new CamaignDataObject (json);
			var waiting = true;

			if (campaign.IsLilliaCampaign) {
				MainBattleBridge.ShowLilliaDialog(json, () => {
					waiting = false;
				});
			}

			// Loops one frame at a time until the dialog's close callback sets waiting to false.
			while(waiting) {
				yield return null;
			}
		}
	}
}
