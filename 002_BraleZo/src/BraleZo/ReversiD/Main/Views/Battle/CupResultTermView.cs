/*
 * Shows the result-term view of the cup screen. It displays the cup icon and name the player
 * finished with, or a "not joined" text when IsExistCupTitleId is false, and it hides the detail
 * button. The detail and the not-joined text start transparent. StartAnimation fades or scales the
 * chosen part in and only then calls the base class's StartAnimation, or calls it at once when
 * animation is off.
 */
using pumpkin.display;
using pumpkin.geom;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle {
	/**
	 * カップ_タームビュー_リザルト
	 */
	public class CupResultTermView : AbstractCupTermView {

		// 内部
		
		/**
		 * 詳細ベース。
		 */
		private MovieClip mDetail_mc;

		/**
		 * カップタイトルID表示用アイコン。
		 */
		private MovieClip mCupTitleIcon_mc;

		/**
		 * カップタイトルID表示用名称。
		 */
		private MovieClip mCupTitleName_mc;

		/**
		 * 未参加表示。
		 */
		private MovieClip mEmpty_mc;

		/**
		 * コンストラクタ。
		 * @param resultCupTitleId (リザルト用）カップタイトルID
		 * @param info パラメータとして渡されてきたカップ情報。
		 */
		public CupResultTermView(UnityEngine.Rect rect, CupTitleId resultCupTitleId, CupInfoModel info)
			: base(rect, BattleScheduleTerm.RESULT, info)
		{
			// Assigned before Build and InitButtons. AddDetail and StartAnimation read it to
			// choose the frames and the branch.
			mDisplayCupTitlId = resultCupTitleId;
			Build();
			InitButtons();
		}

		/**
		 * 削除処理。
		 */
		override public void Destroy()
		{
			base.Destroy();
			// 特になし。
		}

		/**
		 * タームビューのアニメーション開始.
		 *
		 * animateがfalseの場合は最初から完了時の状態にします。
		 *
		 * @param animated アニメーションを行うかどうか.
		 */
		override public void StartAnimation(bool animated)
		{
			if (IsExistCupTitleId()) {
				ShowDetail(animated);
			} else {
				ShowEmpty(animated);
			}
		}


		/**
		 * タームビューの上部マージンを取得します。
		 * @return 上部マージン.
		 */
		override protected float GetTopMargin()
		{
			// The result term uses a fixed top margin of 30.
			return 30f;
		}

		/**
		 * レイアウト。
		 */
		override protected void Layout()
		{
			base.Layout();
		}

		/**
		 * アセットの取得（サブクラスによる実装）。
		 * @return アセット
		 */
		override protected MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupResultTermView");
		}
		
		/**
		 * 子の追加。
		 */
		override protected void AddChildren()
		{
			base.AddChildren();
			AddPlate();
			AddDetail();
		}

		override protected void InitDetailButton()
		{
			MovieClip detailButton_mc = AsMovieClip(mAsset_mc, "detail_btn");
			// The result term keeps the detail button hidden.
			detailButton_mc.visible = false;
		}

		/**
		 * 詳細の追加。
		 */
		private void AddDetail()
		{
			mDetail_mc = AsMovieClip(mAsset_mc, "detail_mc");
			// Starts transparent; ShowDetail brings it to full alpha.
			mDetail_mc.alpha = 0;

			mCupTitleIcon_mc = AsMovieClip(mDetail_mc, "icon_mc");
			mCupTitleName_mc = AsMovieClip(mDetail_mc, "name_mc");

			if (IsExistCupTitleId()) {
				// The enum value is the frame number for both the icon and the name.
				int cupTitleId = (int)mDisplayCupTitlId;
				mCupTitleIcon_mc.gotoAndStop(cupTitleId);
				mCupTitleName_mc.gotoAndStop(cupTitleId);

			} else {
				mCupTitleIcon_mc.stop();
				mCupTitleName_mc.stop();

				// 未参加用
				mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextNotJoinEvent");
				mAsset_mc.addChild(mEmpty_mc);
				// Placed where the detail sits and kept transparent until ShowEmpty reveals it.
				mEmpty_mc.x = mDetail_mc.x;
				mEmpty_mc.y = mDetail_mc.y;
				mEmpty_mc.alpha = 0;
			}
		}

		/**
		 * ボタンの初期化。
		 */
		private void InitButtons()
		{
			InitDetailButton();
		}
		
		/**
		 * 詳細をアニメーションで表示
		 */
		private void ShowDetail(bool animated)
		{
			if (animated) {
				float delay = 0.1f;
				// Scales from 20% to full over 0.26 s after a 0.1 s delay while fading in over
				// 0.15 s. The base animation starts only when the scale tween completes.
				Scale(mDetail_mc, 0.2f);
				FadeIn(mDetail_mc, 0.15f, delay, false, "linear");
				ScaleTo(mDetail_mc, 1f, 0.26f, delay, false, "easeInOutExpo").OnComplete(() => {
					base.StartAnimation(animated);
				});

			} else {
				// Without animation the final state is set directly and the base animation starts
				// at once.
				mDetail_mc.alpha = 1;
				base.StartAnimation(animated);
			}
		}
		
		/**
		 * 未参加をアニメーションで表示
		 */
		private void ShowEmpty(bool animated)
		{
			// The detail is hidden so only the not-joined text appears. The text fades in over 0.1
			// s after a 0.1 s delay, and the base animation runs after that.
			mDetail_mc.visible = false;
			if (animated) {
				FadeIn(mEmpty_mc, 0.1f, 0.1f, false, "linear").OnComplete(() => {
					base.StartAnimation(animated);
				});
				
			} else {
				mEmpty_mc.alpha = 1;
				base.StartAnimation(animated);
			}
		}
	}
}
