/*
 * Shared base for ranking screens. It builds a scaled, centred tab strip under the navigation bar
 * and works out the area left below it for the ranking content. Subclasses supply tab-selection
 * handling and add or remove their own ranking view. AddTabView must run before anything reads
 * mRankingRect, because the rect is derived from the tab's position. Views are removed both on
 * disappear and on destroy, and destroy also unloads all materials. An API error unlocks the scene
 * and pops this controller once the alert is dismissed.
 */
using pumpkin.display;
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
	public abstract class RankingBaseViewController : AppViewController
	{
		protected float mResizedScale;
		/// <summary>
		/// This is the area left by the tab and navigation bars, and the scale and tab placement
		/// are derived from it.
		/// </summary>
		protected Rect mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;

		/// <summary>
		/// Stays unset until CalculateRankingRect runs at the end of AddTabView.
		/// </summary>
		protected Rect mRankingRect;

		protected TabView mTab_mc;

		public RankingBaseViewController(DisplayObjectContainer container)
			: base(container)
		{
			this.Content = Content.EVENT_RANKING;
			this.Title = "ランキング";

			// The scale maps a 1024-wide layout onto the content width; a content width of 768
			// gives 0.75.
			mResizedScale = mContentRect.width / 1024f;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);

			// Disappear and Destroy can both run RemoveViews. The tab is null-guarded, but
			// RemoveRankingView is called each time, so subclass versions must tolerate being
			// called repeatedly.
			RemoveViews();
		}

		public override void Destroy()
		{
			RemoveViews();
			MaterialManager.UnloadAllMaterials();
			base.Destroy();
		}

		protected override bool ContentNavigationBarShadowRequired()
		{
			return true;
		}

		#endregion



		protected void OnAPIError(APIError apiError)
		{
			// The unlock comes first so the alert can be dismissed; dismissing it pops this
			// controller.
			MainScene.Instance.Unlock();
			Alerts.AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
			{
				NavigationController.PopViewController();
			});
		}


		protected abstract void OnSelectTab(TabView tabView, int newIndex);


		#region Views

		protected virtual MovieClip CreateRankingTabBase()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_RANKING, "ranking_tab");
		}
		
		protected virtual TabView CreateTab(MovieClip tab_mc, int totalTab, Action<TabView, int> callback)
		{
			return new TabView(tab_mc, totalTab, callback);
		}

		protected void AddTabView(int totalTab)
		{
			var tab_mc = CreateRankingTabBase();
			tab_mc.stopAll();

			// OnSelectTab is passed as the callback, so tab changes reach the subclass
			// implementation.
			mTab_mc = CreateTab(tab_mc, totalTab, OnSelectTab);
			mTab_mc.UpdateBaseLayerToTop();
			// The tab strip starts at index 0.
			mTab_mc.Update(0);

			mView_mc.addChild(mTab_mc);
			
			mTab_mc.scaleX = mTab_mc.scaleY = mResizedScale;
			// Centering uses the width read after scaling, so scale must be set on the line
			// before.
			mTab_mc.x = (LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
			// The 18-unit top gap is in 1024-wide layout units and is scaled the same way; at 0.75
			// it becomes 13.5.
			mTab_mc.y = mContentRect.y + 18f * mResizedScale;

			// This must follow positioning, since the rect starts at the tab's y plus its
			// BaseHeight.
			CalculateRankingRect();
		}

		protected abstract void AddRankingView();
		protected abstract void RemoveRankingView();

		protected void RefreshViews()
		{
			// This only adds the ranking view, so callers should remove the old view first.
			AddRankingView();
		}

		protected void CalculateRankingRect()
		{
			// The rect begins below the tab strip and leaves room for the tab bar height at the
			// bottom.
			mRankingRect = LayoutUtils.CalculateContentRect(mTab_mc.y + mTab_mc.BaseHeight, LayoutUtils.TAB_BAR_H);
		}

		private void RemoveViews()
		{
			if (mTab_mc != null)
			{
				mTab_mc.Destroy();
				mView_mc.removeChild(mTab_mc);
				mTab_mc = null;
			}

			RemoveRankingView();
		}

		#endregion
	}
}
