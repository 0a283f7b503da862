/*
 * Plays a card-rarity reveal. The background, floor particles, card character and backlight are
 * built up front. A serial coroutine then fades in the light, zooms the character, plays a sound,
 * animates the rarity title and finally spawns a particle effect on the given front and back
 * camera layers. The view closes itself after displayInterval (5000 by default) or earlier if it
 * is tapped once on stage.
 */
using JpApp = BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using UnityEngine;
using System;
using System.Collections;

namespace BraleZo.ReversiD.Main.Views
{
	public class CharacterRarityView : AbstractCharacterDisplay
	{
		public CharacterRarityView(DisplayObjectContainer floorContainer_mc, string cardId, RarityType rarityType, int frontCameraLayer, int backCameraLayer, Action completeCallback, float displayInterval = 5000) : base(completeCallback)
		{
            mFloorContainer_mc = floorContainer_mc;
			mCardId = cardId;
			mRarityType = rarityType;
			mFrontCameraLayer = frontCameraLayer;
			mBackCameraLayer = backCameraLayer;
			AddChildren();
			// The timeout calls Close whether or not the animation sequence has finished.
			mDisplayIntervalId = JpApp.Utils.Timer.SetTimeout(displayInterval,
				() => {
					Close();
				});
			
			addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) => {
				// btn is declared before it is assigned so the press handler can destroy its own
				// button before closing the view.
				UIControls.UIButton btn = null;
				btn = new UIControls.UIButton(this,
					(sender) => {
						btn.Destroy();
						Close();
					});
				// ボタン非表示
				btn.PressedColor = Color.white; 
			});

			StartAnimation();			
		}
		
		public override void Destroy()
		{
			base.Destroy();
			// Stopping the coroutine keeps later steps, such as spawning the particle effect, from
			// running after the view is destroyed.
			UnityUtils.StopCoroutine(mTask);
			mTask = null;
		}
		
		protected override void AddChildren()
		{
			AddAsset();

			// backgroundView追加
			BackgroundView backgroundView = new BackgroundView(0, true);
			mAsset_mc.addChild(backgroundView);

			// 床パーティクル追加
			AddFloor(mFloorContainer_mc);

			// カード追加
			AddCharacter(mAsset_mc, mCardId);
				
			// 背景光追加
			AddBrightnessLight();
		}

		// SE再生
		private IEnumerator PlayAudio()
		{
			Assets.AudioManager.PlayAudioEvent("sfx_sys035");
			// Yielding a single frame makes the sound a one-step entry that Routine.Serial can
			// sequence.
			yield return null;
		}
		
		private void StartAnimation()
		{
			// The steps run strictly in order, and each Wait is in seconds, so the effect appears
			// roughly 0.5 s plus the zoom and title tween times after the view starts.
			mTask = Routine.Serial(
				Routine.Wait(0.1f),											// 開始ウェイト
				Routine.Func(() => {
					ShowBrightnessLight(0.1f, 0.5f, 0);						// 背景ライトFadeIn
					ShowFloor(mFloorContainer_mc, 0.1f);						// 床パーティクル再生
				}),
				Routine.Wait(0.1f),											// 床パーティクル出すまでのウェイト
				AnimateCharacter(),											// キャラクターZoomin
				Routine.Wait(0.2f),											// レア文字Ease-in開始までのウェイト
				PlayAudio(),												// SE再生
				AnimateTitle(),												// レア文字アニメーション
				Routine.Wait(0.1f),											// エフェクト出すまでのウェイト
				Routine.Func(() => {
					mEffect_go = ParticleFactory.CreateCardRarity(mRarityType, mFrontCameraLayer, mBackCameraLayer);	// エフェクト表示
				})
			);
			UnityUtils.StartCoroutine(mTask);
		}
			
		private IEnumerator AnimateTitle()
		{
			// The tween's completion clears this flag, and the loop yields one frame at a time, so
			// Serial does not move on until the title tween ends.
			bool animating = true;
			ShowRarity(mRarityType, 0.2f, 0);
			ShowRarityTitle(mRarityType).OnComplete(
				() => {
					animating = false;
				});
			while (animating) yield return null;
		}
		
		private IEnumerator AnimateCharacter()
		{
			// This uses the same flag-and-yield pattern as AnimateTitle, so the 0.2 s wait starts
			// only after the zoom has completed.
			bool animating = true;
			ZoomInCharacter(mAsset_mc, mCardId, 0.4f, 0)
				.OnComplete(
					() => {
						animating = false;
					});
			while (animating) yield return null;
		}

        protected string mCardId;
        private RarityType mRarityType;
        private int mFrontCameraLayer;
        private int mBackCameraLayer;
		private Routine mTask;		
        private DisplayObjectContainer mFloorContainer_mc;
	}
}
