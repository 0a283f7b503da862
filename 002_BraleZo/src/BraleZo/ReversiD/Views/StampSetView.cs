/*
 * Shows a board of nine stamp buttons under a three-tab bar, where a tab index and a button index
 * address a cell of a 2D stamp grid. Update fills a grid whose size the caller gives.
 * UpdateChecked marks cells in that grid, so it only works after Update. Both then redraw the
 * current tab through OnSelectTab, which TabView also calls when a tab is tapped. A tap reports
 * the [tab, button] pair and the stamp in that cell (null for an empty cell) to the long-touch
 * callback when the touch was long and that callback exists, and otherwise to the normal callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Views
{
	public class StampSetView : AppDisplayObjectContainer
	{
		/// <summary>
		/// OnSelectTab reads columns 0 to 8 of the grid, so the setCount1 passed to Update must be
		/// at least 9. With 8, drawing a tab throws IndexOutOfRangeException. The asset must also
		/// contain btn_0 through btn_8.
		/// </summary>
		private const int BUTTON_COUNT = 9;
		IStamp[,] mStampSet;
		TabView mTab_mc;
		List<StampThumbnail> mStampButtons;
		Action<int[], IStamp> mSelectedCallback;
		Action<int[], IStamp> mLongSelectedCallback;

		public StampSetView(Action<int[], IStamp> selectedCallback, Action<int[], IStamp> longSelectedCallback = null)
		{
			mSelectedCallback = selectedCallback;
			mLongSelectedCallback = longSelectedCallback;
			AddChildren();
		}

		bool mEnableEmptyButton;
		/// <summary>
		/// Changing this does not redraw anything; it takes effect on the next Update,
		/// UpdateChecked or tab change.
		/// </summary>
		public bool EnableEmptyButton {
			get {
				return mEnableEmptyButton;
			}
			set {
				mEnableEmptyButton = value;
			}
		}

		bool[,] mCheckedSet;
		/// <summary>
		/// Each stamp is placed at its entry in orderedIndexes if it has one, and otherwise at
		/// stamp.SetIndex. Stamps with no position are skipped, and a later stamp overwrites an
		/// earlier one in the same cell. For example, mapping a stamp to [1,4] shows it on the
		/// second tab at button 4. The check grid is rebuilt here, so all earlier checks are
		/// cleared.
		/// </summary>
		public void Update(List<IStamp> stampList, int setCount0, int setCount1, Dictionary<IStamp, int[]> orderedIndexes = null) {
			mStampSet = new IStamp[setCount0, setCount1];
			mCheckedSet = new bool[setCount0, setCount1];
			for (int i = 0, l = stampList.Count; i < l; i++) {
				IStamp stamp = stampList[i];
				int[] setIndex = null;
				if (orderedIndexes == null || !orderedIndexes.TryGetValue (stamp, out setIndex)) {
					setIndex = stamp.SetIndex;
				}
				if (setIndex != null) {
					mStampSet [setIndex [0], setIndex [1]] = stamp;
				}
			}
			
			OnSelectTab(mTab_mc, mTab_mc.SelectedIndex);
		}

		public void UpdateChecked(List<int[]> checkedIndexList) {
			if (mCheckedSet == null) {
				Debug.LogWarning ("チェックの更新はスタンプモデル更新後に行ってください");
				return;
			}
			// Checks only accumulate. Nothing here unchecks a cell; only the next Update clears
			// them.
			for (int i = 0, l = checkedIndexList.Count; i < l; i++) {
				int[] index = checkedIndexList[i];
				mCheckedSet [index [0], index [1]] = true;
			}
			
			OnSelectTab(mTab_mc, mTab_mc.SelectedIndex);
		}

		public int TabIndex
		{
			get
			{
				return mTab_mc != null ? mTab_mc.SelectedIndex : 0;
			}
			set
			{
				if (mTab_mc != null)
				{
					// Highlights the tab and redraws it directly. TabView.Update does not invoke
					// the tab callback.
					mTab_mc.Update(value);
					OnSelectTab(mTab_mc, value);
				}
			}
		}

		public override void Destroy()
		{
			if (mTab_mc != null)
			{
				mTab_mc.Destroy();
				mTab_mc = null;
			}
			if (mStampButtons != null)
			{
				foreach (var item in mStampButtons)
				{
					item.Destroy();
				}
				mStampButtons = null;
			}
			mSelectedCallback = null;
			mLongSelectedCallback = null;
			base.Destroy();
		}

		private void AddChildren()
		{
			MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_STAMP_UI, "StampSetBoard");
			mc.stopAll();
			AddAsset(mc);
			
			AddTabView();
			AddStampButtons();
		}
		
		private void AddTabView()
		{
			var tab_mc = mAsset_mc.AsMovieClip("tab_mc");
			// Every tab that can be selected must fall within setCount0 of the grid, because
			// OnSelectTab uses the tab index as the first coordinate.
			mTab_mc = new TabView(tab_mc, 3, OnSelectTab);
			mAsset_mc.addChild(mTab_mc);
		}

		private void AddStampButtons()
		{
			mStampButtons = new List<StampThumbnail>();
			for (int i = 0; i < BUTTON_COUNT; i++)
			{
				var target_mc = mAsset_mc.AsMovieClip("btn_" + i);
				var button = new StampThumbnail(target_mc, OnSelectStampButton);
				mAsset_mc.addChild(button);
				// Index becomes the second grid coordinate when this button is tapped.
				button.Index = i;
				mStampButtons.Add(button);
			}
		}
		
		private void OnSelectTab(TabView tabView, int newTabIndex)
		{
			if (mStampSet == null || mStampButtons == null)
			{
				return;
			}
			
			for (int i = 0; i < BUTTON_COUNT; i++)
			{
				var stamp = mStampSet[newTabIndex, i];
				var stampButton = mStampButtons[i];
				// Empty cells are hidden unless EnableEmptyButton is on. A visible empty cell gets
				// UpdateStamp(null), which shows its empty frame.
				stampButton.visible = (stamp != null || mEnableEmptyButton);
				if (stampButton.visible) {
					stampButton.UpdateStamp(stamp);
					
					var isChecked = mCheckedSet[newTabIndex, i];
					stampButton.UpdateStampChecked (isChecked);
				}
			}
		}
		
		private void OnSelectStampButton(StampThumbnail stampButton)
		{
			// The tab part comes from the current selection. The stamp looked up here can be null
			// when empty buttons are enabled.
			int[] setIndex = new int[]{
				mTab_mc.SelectedIndex,
				stampButton.Index
			};
			
			if (stampButton.IsLongTouch && mLongSelectedCallback != null) {
				mLongSelectedCallback.Invoke(setIndex, mStampSet[setIndex[0], setIndex[1]]);
			}
			else if (mSelectedCallback != null) {
				mSelectedCallback.Invoke(setIndex, mStampSet[setIndex[0], setIndex[1]]);
			}
		}
	}
}
