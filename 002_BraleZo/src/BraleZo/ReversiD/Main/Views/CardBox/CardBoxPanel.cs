/*
 * Base panel for the card box overlays. A subclass supplies the asset and registers buttons
 * through CreateButton, which collects them so Select can highlight one by tag and Destroy can
 * dispose of them all. AddPanelBg adds one background that calls the close callback when clicked.
 * Destroy removes that background, disposes of the sort/filter SWF and then clears the button
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardBoxPanel : AppDisplayObjectContainer
	{
		private BackgroundView mPanelBg_mc;
		private Action mCloseCallback;
		
		protected List<UIButton> mButtons = new List<UIButton>();
		
		public CardBoxPanel(Action closeCallback)
		{
			mCloseCallback = closeCallback;
		}
		
		public override void Destroy()
		{
			RemovePanelBg();
			LinkageSWF.Dispose("swf/main/panel_sort_filter.swf", true);
			foreach (UIButton button in mButtons) button.Destroy();
			mButtons = null;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Scales the asset by rect.width over a 1024 baseline, then centres it horizontally on the
		/// stage and vertically inside rect; for example, a rect.width of 512 gives a scale of 0.5.
		/// </summary>
		public void ResizeToRect(Rect rect)
		{
			var scale = rect.width / 1024f;
			Scale(mAsset_mc, scale);
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
			mAsset_mc.y = rect.y + (rect.height - mAsset_mc.height) * 0.5f;
		}
		
		protected UIButton CreateButton(DisplayObjectContainer container, string btnName, Action<UIButton> callback)
		{
			var mc = AppDisplayObjectContainer.AsMovieClip(container, btnName);
			var button = new UIButton(mc, callback, null);
			button.PressedColor = Color.white;
			mButtons.Add(button);
			return button;
		}		
				
		/// <summary>
		/// Tags are compared as strings, so a CardSort passed in matches the enum stored as a
		/// button's Tag. tag and every registered button's Tag must be non-null, or ToString
		/// throws.
		/// </summary>
		protected void Select(object tag)
		{
			foreach (var button in mButtons)
				button.Selected = button.Tag.ToString() == tag.ToString();
		}
		
		protected void AddPanelBg()
		{
			// This guard stops repeated calls from stacking a second background.
			if (mPanelBg_mc != null) return;
			
			mPanelBg_mc = new BackgroundView(0.8f, true);
			this.addChild(mPanelBg_mc);
			mPanelBg_mc.addEventListener(MouseEvent.CLICK, (CEvent e) => {
				mCloseCallback();
			});
		}
		
		private void RemovePanelBg()
		{
			if (mPanelBg_mc != null) {
				mPanelBg_mc.Destroy();
				this.removeChild(mPanelBg_mc);
				mPanelBg_mc = null;
			}
		}		
	}
}
