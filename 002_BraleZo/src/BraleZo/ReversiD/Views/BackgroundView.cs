/*
 * Builds a full-stage backdrop from one embedded movie clip, chosen and tinted by a background
 * style. Each constructor that takes a style goes through AddBase. AddBase removes any current
 * clip, picks the linkage and color for the style, and inserts the new clip beneath all other
 * children at stage size. ChangeStyle rebuilds the clip for another style and carries over the
 * current clip's alpha and mouse setting.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	public class BackgroundView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Style of the current base clip, which lets ChangeStyle skip a rebuild when the style is
		/// unchanged.
		/// </summary>
		private BackgroundStyle		mStyle;
		private MovieClip			mBase_mc;

		public BackgroundView() {
			AddBase(BackgroundStyle.PATTERN_BROWN, 1.0f);
		}

        public BackgroundView(MovieClip asset)
            : base(asset)
        {
            Layout();
        }

        public BackgroundView(float toAlpha, bool mouseEnabled = true) {
            AddBase(BackgroundStyle.BLACK, toAlpha, mouseEnabled);
		}

        public BackgroundView(BackgroundStyle style, float toAlpha = 1.0f, bool mouseEnabled = true) {
			AddBase(style, toAlpha, mouseEnabled);
		}

		public override void Destroy() {
			base.Destroy();
		}

		public void ChangeStyle(BackgroundStyle newStyle) {
			// Requests for the current style or for NONE are ignored, and the existing clip stays
			// as it is.
			if(mStyle == newStyle || newStyle == BackgroundStyle.NONE) {
				return;
			}
            AddBase(newStyle, mBase_mc.alpha, mBase_mc.mouseEnabled);
		}

        private void AddBase(BackgroundStyle newStyle, float toAlpha, bool mouseEnabled = true)
        {
			RemoveBase();
			mStyle = newStyle;

			Color color = Color.white;
			string linkage = string.Empty;
			switch(newStyle) {
				case BackgroundStyle.WHITE:				linkage = "WhiteRectangle";		break;
				case BackgroundStyle.PATTERN_BROWN:
				// PATTERN_BROWN and GOD share the same clip and tint; each tinted style reuses
				// NormalBg with its own color.
				case BackgroundStyle.GOD:				linkage = "NormalBg";			color = ColorUtils.HexToColor(13869940);		break;
				case BackgroundStyle.PATTERN_RED:		linkage = "NormalBg";			color = ColorUtils.HexToColor(14390913);		break;
				case BackgroundStyle.EVENT:				linkage = "NormalBg";			color = ColorUtils.HexToColor(11181714);		break;
				case BackgroundStyle.DEMON:				linkage = "NormalBg";			color = ColorUtils.HexToColor(11367593);		break;
				case BackgroundStyle.DRAGON:			linkage = "NormalBg";			color = ColorUtils.HexToColor(11885663);		break;
				case BackgroundStyle.BLACK:				linkage = "BlackRectangle";		color = Color.black;							break;
				default:								linkage = "WhiteRectangle";												break;
			}

			mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, linkage);
			mBase_mc.colorTransform = color;
			// Index 0 places the base behind every child already added, so it stays a backdrop.
			addChildAt(mBase_mc, 0);
            mBase_mc.alpha = toAlpha;
			mBase_mc.width = LayoutUtils.STAGE_W;
			mBase_mc.height = LayoutUtils.STAGE_H;
            mBase_mc.mouseEnabled = mouseEnabled;
		}

		private void RemoveBase() {
			if(mBase_mc != null) {
				removeChild(mBase_mc);
				mBase_mc = null;
			}
		}
	}
}
