/*
 * Builds the quest area screen from the QUEST asset: a heaven indicator strip at the top, and a
 * hell strip placed below a separately created border. Layout splits the free height between the
 * two strips. Both strips report left and right taps through one handler to the callback given at
 * construction. Layout reads the border's ActualHeight and the strips' heights, so the constructor
 * must run AddChildren before Layout. Layout also writes static height percentages that are shared
 * by every stage title and plate view.
 */
using System;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest
{
	/// <summary>
	/// クエストのエリアView本体（エリアのタイトル・地獄・天国・上下のステージのところのView）
	/// </summary>
	public class QuestAreaView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Receives the isLeft flag from either strip. OnSelectPrevNext calls it without a null
		/// check, so it must not be null.
		/// </summary>
		private Action<bool> mIndicatorCallback;

		private QuestAreaBorder mBorder_mc;
		private QuestAreaIndicators mHeavenIndicators_mc;
		private QuestAreaIndicators mHellIndicators_mc;

		public QuestAreaView(Action<bool> indicatorCallback)
		{
			mIndicatorCallback = indicatorCallback;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			RemoveAreaBorder();
			base.Destroy();
		}

		public void UpdateAreaMapState(bool canMoveToLeft, bool canMoveToRight)
		{
			mHeavenIndicators_mc.Update(canMoveToLeft, canMoveToRight);
			mHellIndicators_mc.Update(canMoveToLeft, canMoveToRight);
		}

		public bool Locked
		{
			get
			{
				// Reads only the hell strip, which relies on the setter always giving both strips
				// the same visibility.
				return !mHellIndicators_mc.visible;
			}
			set
			{
				mHeavenIndicators_mc.visible = !value;
				mHellIndicators_mc.visible = !value;
			}
		}

		protected override void Layout()
		{
			base.Layout();

			var rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;

			// Example: a rect height of 1000 and a border of 100 leave 900. Each half is then 450,
			// and a 50-high heaven strip gets a padding of (450 - 50) / 2 = 200.
			var spaceHeight = rect.height - mBorder_mc.ActualHeight;

			var spaceHalfHeight = spaceHeight * 0.5f;

			// heaven indicatorの中央がstageboxの中央に表示されるように
			var paddingHeight = (spaceHalfHeight - mHeavenIndicators_mc.height) * 0.5f;

			// Y座標はAppDisplayObjectContainerを継承したクラスのローカル座標
			mHeavenIndicators_mc.y = rect.y + paddingHeight;

			// hell indicatorの中央がstageboxの中央に表示されるように
			mHellIndicators_mc.y = mBorder_mc.y + mBorder_mc.ActualHeight + paddingHeight;

			// These fields are static, so each Layout call sets them for every title and plate
			// instance. With the numbers above, the title gets 0.45 and the plate gets 0.55.
			var stageHeight = spaceHalfHeight;
			var heavenStageHeightPercent = stageHeight / rect.height;
			AbstractQuestStageViewTitle.PERCENT_HEIGHT_OF_AREA = heavenStageHeightPercent;
			AbstractQuestStageViewPlate.PERCENT_HEIGHT_OF_AREA = 1f - heavenStageHeightPercent;
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "QuestAreaView"));
			AddIndicators();
			AddAreaBorder();
		}

		private void AddIndicators()
		{
			var heavenIndicatorsMC = AsMovieClip(mAsset_mc, "heavenIndicators_mc");
			mHeavenIndicators_mc = new QuestAreaIndicators(heavenIndicatorsMC, OnSelectPrevNext);
			mAsset_mc.addChild(mHeavenIndicators_mc);

			var hellIndicatorsMC = AsMovieClip(mAsset_mc, "hellIndicators_mc");
			mHellIndicators_mc = new QuestAreaIndicators(hellIndicatorsMC, OnSelectPrevNext);
			mAsset_mc.addChild(mHellIndicators_mc);
		}

		private void OnSelectPrevNext(bool isLeft)
		{
			mIndicatorCallback(isLeft);
		}

		private void AddAreaBorder()
		{
			// 旧eventBarAssets_mc を非表示に
			var eventBar = AsMovieClip(mAsset_mc, "eventBarAssets_mc");
			// The null check lets assets without the old bar load without error.
			if (eventBar != null) eventBar.visible = false;

			var borderSWF = LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "QuestAreaBorder");
			mBorder_mc = new QuestAreaBorder(borderSWF);
			mAsset_mc.addChild(mBorder_mc);
		}

		private void RemoveAreaBorder()
		{
			// The null check and the reset to null make a second call do nothing.
			if (mBorder_mc != null)
			{
				mBorder_mc.Destroy();

				mAsset_mc.removeChild(mBorder_mc);
				mBorder_mc = null;
			}
		}
	}
}
