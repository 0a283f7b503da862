/*
 * Plays a full-screen cup result presentation. Construction builds the title, cup icon and name,
 * ranking and point, all transparent, and positions them against the stage. Show switches the 3D
 * and back 2D cameras on and hides the scene background and UI layer. It then starts staggered
 * tweens and a coroutine sequence: fade a white light, create a close button bound to this
 * display, wait DISPLAY_INTERVAL_SECONDS and close. Close restores the layers, removes the
 * particle effect, stops the sequence and calls the completion callback at most once. Destroy
 * repeats that cleanup and also frees the light, numbers and button.
 */
using System;
using System.Collections;
using UnityEngine;
using pumpkin.tweener;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Utils;

namespace BraleZo.ReversiD.Main.Views {
	/**
	 * カップリザルト演出
	 */
	public class CupResultDisplay : AppDisplayObjectContainer {
		
		private const int DISPLAY_INTERVAL_SECONDS = 5;
		
		
		private CupTitleId mTitleId;
		private long mRanking;
		private long mPoint;
		private Action mCompleteCallback;
		
		private Routine2 mAnimationTask;
		private UIButton mCloseButton;

		// パーツ
		private CharacterView mCharacter_mc;
		private MovieClip mTitle_mc;
		private MovieClip mSubTitle_mc;
		private MovieClip mCupTitleDetail_mc;
		private GameObject mEffect_go;
		private BackgroundView mLight_mc;
		private BitmapFontDisplay mRanking_mc;
		private BitmapFontDisplay mPoint_mc;
			
		public CupResultDisplay(CupTitleId titleId, long ranking, long point, Action completeCallback) {
			mTitleId = titleId;
			mRanking = ranking;
			mPoint = point;
			mCompleteCallback = completeCallback;
			
			AddChildren();
			Layout();
		}

		override public void Destroy()
		{
			base.Destroy();
			// Activate(false) restores the cameras, background and UI layer even if Close never
			// ran.
			Activate(false);
			RemoveEffect();
			RemoveBrightnessLight();
			RemoveRanking();
			RemovePoint();
			// Clearing the callback keeps it from being called after destruction.
			mCompleteCallback = null;
			DestroyCloseButton();
			UnityUtils.StopCoroutine(mAnimationTask);
		}
		
		
		
		public void Show() {
			Activate(true);
			StartAnimation();
		}
		
		protected override void Layout() {
			base.Layout();
			
			// Every part is scaled to LayoutUtils.MIN_SCALE before its width cap is applied.
			float scale = LayoutUtils.MIN_SCALE;
			
			LayoutCenterXAt(mTitle_mc, scale, mTitle_mc.y);
			LayoutCenterXAt(mSubTitle_mc, scale, mSubTitle_mc.y);
			LayoutCenterXAt(mCupTitleDetail_mc, scale, mCupTitleDetail_mc.y);
			LayoutCenterXAt(mRanking_mc, scale, 1133f);
			LayoutCenterXAt(mPoint_mc, scale, 1300f);
			// The ranking and point get a new x from their left edge so their width is centred on
			// the stage. This replaces the centre x set by LayoutCenterXAt.
			mRanking_mc.x = (LayoutUtils.STAGE_W - mRanking_mc.width) * 0.5f;
			mPoint_mc.x = (LayoutUtils.STAGE_W - mPoint_mc.width) * 0.5f;
		}
		
		private void LayoutCenterXAt(DisplayObject target_mc, float scale, float psdY) {
			Scale(target_mc, scale);
			// Parts wider than 85% of the stage width are shrunk uniformly to that width.
			float maxWidth = LayoutUtils.STAGE_W * 0.85f;
			if (target_mc.width >= maxWidth) {
				target_mc.width = maxWidth;
				target_mc.scaleY = target_mc.scaleX;
			}
			
			// PSD配置からの割合 * 間
			float psdH = 768f;
			// Maps a y from a reference layout whose centre is 768 onto the stage: y works out to
			// halfY × psdY / 768. So 768 lands at mid-stage, the ranking's 1133 at about 1.475 ×
			// halfY, and the point's 1300 at about 1.693 × halfY.
			float diffY = (psdY - psdH) / psdH;
			float halfY = LayoutUtils.STAGE_H * 0.5f;
			
			target_mc.y = halfY + diffY * halfY;
			target_mc.x = LayoutUtils.STAGE_W * 0.5f;
		}
		
		
		
		private void AddChildren() {
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupResultDisplay"));
			
			InitTitle();
			InitCupTitleId();
			AddRanking();
			AddPoint();
		}
		
		private void InitTitle() {
			mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
			mSubTitle_mc = AsMovieClip(mAsset_mc, "subTitle_mc");
			mTitle_mc.alpha = 0f;
			mSubTitle_mc.alpha = 0f;
		}
		
		private void InitCupTitleId() {
			mCupTitleDetail_mc = AsMovieClip(mAsset_mc, "cupTitleDetail_mc");
			MovieClip icon_mc = AsMovieClip(mCupTitleDetail_mc, "icon_mc");
			MovieClip name_mc = AsMovieClip(mCupTitleDetail_mc, "name_mc");
			int id = (int) mTitleId;
			icon_mc.gotoAndStop(id);
			name_mc.gotoAndStop(id);
			mCupTitleDetail_mc.alpha = 0f;
		}
		
		private void AddRanking() {
			// The ranking text is the number followed by R, and the point text below is the number
			// followed by P. Both start transparent.
			mRanking_mc = BitmapFontDisplayFactory.Create(NumberStyle.GOLD164, mRanking.ToString() + "R");
			mAsset_mc.addChild(mRanking_mc);
			mRanking_mc.alpha = 0f;
		}

		private void RemoveRanking() {
			if( mRanking_mc != null ) {
				mRanking_mc.Destroy();
				mRanking_mc = null;
			}
		}
		
		private void AddPoint() {
			mPoint_mc = BitmapFontDisplayFactory.Create(NumberStyle.SILVER164, mPoint.ToString() + "P");
			mPoint_mc.Size = 100f;
			mAsset_mc.addChild(mPoint_mc);
			mPoint_mc.alpha = 0f;
		}

		private void RemovePoint() {
			if( mPoint_mc != null ) {
				mPoint_mc.Destroy();
				mPoint_mc = null;
			}
		}

		private void AddBrightnessLight()
		{
			RemoveBrightnessLight();
			// Created hidden and added straight to this container.
			mLight_mc = new BackgroundView(BackgroundStyle.WHITE, 1f, true);
			base.addChild(mLight_mc);
			mLight_mc.visible = false;
		}

		private void RemoveBrightnessLight()
		{
			if(mLight_mc != null) {
				mLight_mc.Destroy();
				mLight_mc = null;
			}
		}



		private void AddEffect() {
			// The previous effect is removed first, so only one particle effect exists at a time.
			// The sound still plays on every call.
			AudioManager.PlayAudioEvent("sfx_sys035");
			RemoveEffect();
			mEffect_go = ParticleFactory.CreateCardRarity(RarityType.A, CameraHelper.Front3DLayer, CameraHelper.Back3DLayer);
		}
		
		private void RemoveEffect() {
			if( mEffect_go != null ) {
				UnityEngine.Object.Destroy( mEffect_go );
				mEffect_go = null;
			}
		}
		
		
		
		private void StartAnimation() {
			ShowTitle();
			ShowCupTitleId();
			ShowRankingAndPoint();
			
			// Serial is given, in this order, the light fade, the close button set-up, the wait
			// and the close. The button appears only once the fade finishes.
			mAnimationTask = Routine2.Serial(
				ShowBrightnessLight(),
				Routine2.Func(InitCloseButton),
				Routine2.Wait(DISPLAY_INTERVAL_SECONDS),
				Routine2.Func(() => {
					Close();
				})
			);
			UnityUtils.StartCoroutine(mAnimationTask);
		}
		
		private void InitCloseButton()
		{
			mCloseButton = new UIButton(this, (sender) => {
				Close();
			}, null);
			mCloseButton.PressedColor = Color.white; // アニメーションのためカラーを無しに
		}
		
		private void DestroyCloseButton() {
			if (mCloseButton != null) {
				mCloseButton.Destroy();
				mCloseButton = null;
			}
		}
		
		private void Close() {
			// Close can be reached from both the button and the timed step. The callback is nulled
			// after it is called, so a second Close does not call it again.
			Activate(false);
			this.visible = false;
			RemoveEffect();
			UnityUtils.StopCoroutine(mAnimationTask);
			if (mCompleteCallback != null) {
				mCompleteCallback();
				mCompleteCallback = null;
			}
		}

		private void Activate(bool isActive) {
			CameraHelper.Activate3Ds(isActive);
			CameraHelper.ActivateBack2D(isActive);
			// While active, the scene background is hidden and the UI layer made invisible; false
			// reverses all four settings.
			MainScene.Instance.HiddenBackground = isActive;
			CameraHelper.UILayer.visible = !isActive;
		}
		
		private IEnumerator ShowBrightnessLight() {
			bool animating = true;

			// The light is created here if it does not exist yet.
			if(mLight_mc == null) {
				AddBrightnessLight();
			}

			FadeOut(mLight_mc, 0.3f, 0f, false, "linear").OnComplete( () => {
				animating = false;
			});
			// Yields one frame at a time until the 0.3 s fade-out reports completion.
			while (animating) {
				yield return null;
			}

			// After the fade, the light is left visible at zero alpha.
			mLight_mc.alpha = 0f;
			mLight_mc.visible = true;
		}
		
		private void ShowTitle() {
			float delay = 0f;
			float time = 0.4f;
			string timing = "easeInOutExpo";
			
			// scaleX already holds the layout scale, so tweening from double back to it ends at
			// the laid-out size. The subtitle reuses the title's scale and starts 0.2 s later.
			float titleScaleX = mTitle_mc.scaleX;
			Scale(mTitle_mc, titleScaleX * 2f);
			ScaleTo(mTitle_mc, titleScaleX, time, delay, false, timing).OnStart(() => {
				// The fade starts in OnStart, so it shares the scale tween's delay.
				FadeIn(mTitle_mc, time, 0f, false, timing);
			});
			
			delay = 0.2f;
			Scale(mSubTitle_mc, titleScaleX * 2f);
			ScaleTo(mSubTitle_mc, titleScaleX, time, delay, false, timing).OnStart(() => {
				FadeIn(mSubTitle_mc, time, 0f, false, timing);
			});
		}
		
		private void ShowCupTitleId() {
			float delay = 0.9f;
			float time = 0.5f;
			string timing = "easeOutExpo";
			
			float scaleX = mCupTitleDetail_mc.scaleX;
			// The cup detail grows from 30% after a 0.9 s delay. When that tween starts, the
			// detail fades in over 0.2 s and the particle effect and sound begin.
			Scale(mCupTitleDetail_mc, scaleX * 0.3f);
			ScaleTo(mCupTitleDetail_mc, scaleX, time, delay, false, timing).OnStart(() => {
				FadeIn(mCupTitleDetail_mc, 0.2f, 0f, false, timing);
				//演出エフェクト再生
				AddEffect();
			});
		}
		
		private void ShowRankingAndPoint() {
			float delay = 1.7f;
			// The ranking and point fade in together at 1.7 s, after the cup detail tween has
			// ended at 1.4 s.
			FadeIn(mRanking_mc, 0.2f, delay, false, "linear");
			FadeIn(mPoint_mc, 0.2f, delay, false, "linear");
		}
	}
}
