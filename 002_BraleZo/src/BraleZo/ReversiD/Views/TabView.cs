/*
 * Wraps a tab-strip clip whose buttons are named tab_1_btn up to tab_N_btn, with an optional
 * base_mc that has one frame per tab. Tapping a tab first calls the owner's callback with the
 * tapped index. Update then highlights that tab and moves base_mc to frame index+1. Calling Update
 * directly changes the selection without firing the callback. The per-index helpers pass badges,
 * new marks and text on to the matching TabButton.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using pumpkin.display;
using pumpkin.text;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// タブ切り替え
	/// </summary>
	public class TabView : AppDisplayObjectContainer
	{
		public const float PSD_HEIGHT = 124f;
		
		protected Action<TabView, int> mCallback;
		
		protected List<TabButton> mTabButtons;
		
		protected MovieClip mBase_mc;
		
		public int NumberOfTab { get; protected set; }

		public int SelectedIndex { get; protected set; }
		
		private float mShadowHeight = 25;

		public float BaseHeight
		{
			// Takes the shadow height, scaled by the current scaleY, off the full height. For
			// example, height 150 with shadow 25 at scaleY 1 gives 125.
			get { return height - mShadowHeight * scaleY; }
		}

		public TabView(MovieClip asset, int total, Action<TabView, int> callback)
			: base(asset)
		{
			asset.stopAll();
			NumberOfTab = total;
			mCallback = callback;
			mBase_mc = mAsset_mc.AsMovieClip("base_mc");
			InitButtons();
		}

		public override void Destroy()
		{
			foreach (var item in mTabButtons)
			{
				item.Destroy();
			}
			base.Destroy();
		}
		
		/// <summary>
		/// The index is not range-checked. A value that matches no button leaves every tab
		/// unselected, and base_mc still moves to frame index+1.
		/// </summary>
		public void Update(int index)
		{
			SelectedIndex = index;
			foreach (var item in mTabButtons)
			{
				item.Select(item.Index == SelectedIndex);
			}
			if (mBase_mc != null)
			{
				mBase_mc.gotoAndStop(index + 1);
			}
		}
		
		/// <summary>
		/// Collapses the tab to zero width, then lays every button out again left to right from the
		/// first button's x, so the hidden tab leaves no gap.
		/// </summary>
		public void DeactiveAt(int index)
		{
			mTabButtons[index].scaleX = 0;
			mTabButtons[index].visible = false;
			var nextX = mTabButtons[0].x;
			foreach (var item in mTabButtons)
			{
				item.x = nextX;
				nextX += item.width;
			}
		}
		
		public void UpdateBadgeNumberAt(int index, int count)
		{
			// An index outside the list throws here, while UpdateTextAt ignores an index past the
			// end.
			var tabButton = mTabButtons[index];
			tabButton.UpdateBadge(count);
		}

		public int GetBadgeNumberAt(int index)
		{
			var tabButton = mTabButtons[index];
			return tabButton.GetBadgeCount();
		}
		
		public void UpdateNewAt(int index, bool isNew)
		{
			mTabButtons[index].UpdateNew(isNew);
		}
		
		public void SetNewIconY(float y)
		{
			for (int i = 0, l = mTabButtons.Count; i < l; i++) {
				mTabButtons [i].SetNewIconY (y);
			}
		}
		
		/// <summary>
		/// Moves base_mc to the top of the display order and turns off its mouse input, so it draws
		/// over the buttons and no longer receives taps itself.
		/// </summary>
		public void UpdateBaseLayerToTop()
		{
			var base_mc = mAsset_mc.AsMovieClip("base_mc");
			base_mc.mouseEnabled = false;
			mAsset_mc.removeChild(base_mc);
			mAsset_mc.addChild(base_mc);
		}

		/// <summary>
		/// This only affects BaseHeight.
		/// </summary>
		public void SetShadowHeight (float value) {
			mShadowHeight = value;
		}

		public void AddTabText () {
			if (mTabButtons == null) {
				return;
			}
			for (int i = 0, l = mTabButtons.Count; i < l; i++) {
				mTabButtons[i].AddText ();
			}
		}

		public void AddTabCurrentStatusValueText (NumberStyle numberStyle) {
			if (mTabButtons == null) {
				return;
			}
			for (int i = 0, l = mTabButtons.Count; i < l; i++) {
				mTabButtons[i].AddCurrentStatusValueText (numberStyle);
			}
		}

		public void UpdateTextAt (int index, string value) {
			if (mTabButtons == null) {
				return;
			}
			if (mTabButtons.Count <= index) {
				return;
			}
			mTabButtons[index].SetText (value);
		}
		
		public void UpdateCurrentStatusValueTextAt (int index, int value1, int value2) {
			if (mTabButtons == null) {
				return;
			}
			if (mTabButtons.Count <= index) {
				return;
			}
			mTabButtons[index].SetCurrentStatusValueText (value1, value2);
		}

		protected void InitButtons()
		{
			mTabButtons = new List<TabButton>();
			for (int i = 0; i < NumberOfTab; i++)
			{
				// Asset names are numbered from 1, while button indices start at 0.
				var target_mc = mAsset_mc.AsMovieClip("tab_" + (i + 1) + "_btn");
				var tabButton = CreateTabButton(i, target_mc);
				mAsset_mc.addChild(tabButton);
				mTabButtons.Add(tabButton);
			}
		}

		protected TabButton CreateTabButton(int index, MovieClip target_mc)
		{
			// The callback gets the index that the button reports, but the selection uses the
			// index this button was created with.
			var tabButton = new TabButton(index, target_mc, (sender, i) =>
			{
				mCallback(this, i);
				Update(index);
			});
			return tabButton;
		}
	}
}
