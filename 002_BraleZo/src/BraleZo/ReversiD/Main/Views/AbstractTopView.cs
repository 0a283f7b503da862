/*
 * Abstract top-level screen made of a generated body, a header and a footer tab bar that sends a
 * Content value to the owner's callback. Subclasses supply the asset through CreateView and must
 * call AddChildren before Layout runs, because Layout reads the header, footer and shadow clips.
 * Layout places the footer first, and the header then sizes itself from the footer's height and
 * position.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	public abstract class AbstractTopView : AppDisplayObjectContainer
	{

		protected Action<Content> mSelectedCallback;
		
		protected MovieClip mHeader_mc;
		protected MovieClip mHeaderBg_mc;
		protected MovieClip mFooter_mc;
		protected MovieClip mHeaderShadow_mc;

		public AbstractTopView(Action<Content> selectedCallback)
		{
			mSelectedCallback = selectedCallback;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected abstract MovieClip CreateView();

		protected override void Layout()
		{
			base.Layout();
			
			// The header area is the profile header plus the navigation bar. The footer area is
			// the tab bar.
			var contentHeaderH = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H;
			var contentFooterH = LayoutUtils.TAB_BAR_H;
			var contentRect = LayoutUtils.CalculateContentRect(contentHeaderH, contentFooterH);

			mAsset_mc.y = contentRect.y;

			// The footer has to come first: LayoutHeader reads mFooter_mc.height and mFooter_mc.y
			// after it has been scaled and placed.
			LayoutFooter(contentRect);
			LayoutHeader(contentRect);
		}

        protected void AddChildren()
        {
			AddAsset(CreateView());
			InitHeader();
			InitFooter();
            mHeaderShadow_mc = AsMovieClip(mAsset_mc, "headerShadow_mc");
        }

		protected virtual void InitHeader()
        {
			mHeader_mc = AsMovieClip(mAsset_mc, "header_mc");
			mHeaderBg_mc = AsMovieClip(mHeader_mc, "bg_mc");
        }

		protected virtual void InitFooter()
        {
			mFooter_mc = AsMovieClip(mAsset_mc, "footer_mc");
        }

		/// <summary>
		/// The background is fitted to the stage width. If it is still shorter than the space above
		/// the footer, it is stretched to that height and scaleX is set to scaleY to keep its
		/// aspect. It is then bottom-aligned to that space, which gives a negative y when taller,
		/// and centred horizontally.
		/// </summary>
		private void LayoutHeader(Rect rect)
		{
			var height = rect.height - mFooter_mc.height;

			LayoutUtils.FitToStageWidth(mHeaderBg_mc);
            LayoutUtils.FitToStageWidth(mHeaderShadow_mc);
            if (mHeaderBg_mc.height < height)
			{
				mHeaderBg_mc.height = height;
				mHeaderBg_mc.scaleX = mHeaderBg_mc.scaleY;
			}

			mHeaderBg_mc.y = height - mHeaderBg_mc.height;
            mHeaderShadow_mc.y = mFooter_mc.y;

			mHeaderBg_mc.x = (LayoutUtils.STAGE_W - mHeaderBg_mc.width) * 0.5f;
		}

		private void LayoutFooter(Rect rect)
		{
			// The footer is scaled against a 1024-unit width. For example, a 768-wide content rect
			// gives scale 0.75. The footer is then centred on the stage and bottom-aligned to the
			// rect.
			var scale = rect.width / 1024;

			Scale(mFooter_mc, scale);
			mFooter_mc.x = (LayoutUtils.STAGE_W - mFooter_mc.width) * 0.5f;
			mFooter_mc.y = rect.height - mFooter_mc.height;
			
		}

		/// <summary>
		/// Wraps the named child of the footer in a button. Each button captures its own content
		/// and passes it to mSelectedCallback when clicked.
		/// </summary>
		protected UIButton CreateButton(string btnName, Content content)
		{
			var footerBtn = new UIShiftDownButton(AsMovieClip(mFooter_mc, btnName), ((sender) =>
			{
				mSelectedCallback(content);
			}));

			return footerBtn;
		}
	}
}
