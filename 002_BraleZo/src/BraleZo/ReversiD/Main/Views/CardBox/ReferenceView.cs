/*
 * Card-box view for browsing cards with the header hidden. Its table shows cards at a fixed
 * per-card scale and always receives false as its last flag, whatever the caller passes.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class ReferenceView : CardBoxView
	{
		public ReferenceView (float bottomMargin) : base (bottomMargin, 0)
		{
			HiddenHeader = true;
		}

		protected override CardBoxTableView CreateTableView (float clipW, float clipH, int maxCol = 4, bool enabledFlag = true)
		{
			var view = new CardBoxReferenceTableView (clipW, clipH, maxCol, false);
			view.ScalePerCard = Utils.LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			return view;
		}
	}
}
