/*
 * Plays a ready-complete effect over a half-opaque black background, then calls the completion
 * callback once. The constructor lays out the message and starts the animation immediately. A fade
 * and scale-up tween starts the sound and vibration, and a following still tween acts as a pause
 * before completion.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	/// <summary>
	/// 対戦準備完了演出
	/// </summary>
	public class ReadyCompletedView : AppDisplayObjectContainer
	{
		private Action mCompleteCallback;
		
		private MovieClip mMessage_mc;
		
		private BackgroundView mBg_mc;
		
		public ReadyCompletedView(Action completeCallback)
		{
			mCompleteCallback = completeCallback;
			AddChildren();
			Layout();
			// Layout runs first so that StartAnimation reads the final laid-out scale.
			StartAnimation();
		}
		
		public override void Destroy()
		{
			// With the callback cleared, a tween that finishes after Destroy reaches Complete and
			// finds nothing to call.
			mCompleteCallback = null;
			base.Destroy();
		}
		
        protected override void Layout()
        {
			base.Layout();
        	
        	//メイン領域
			Rect rect = LayoutUtils.RECT_EXCLUDE_PVP_NAV_BAR;
			float mainResizeScale = rect.width / 1024f;

        	Scale(mMessage_mc,mainResizeScale);
        	mMessage_mc.x = LayoutUtils.STAGE_W * 0.5f;
        	mMessage_mc.y = LayoutUtils.STAGE_H * 0.5f;
        }
		
		private void AddChildren()
		{
			AddAsset();
			
			mBg_mc = new BackgroundView(BackgroundStyle.BLACK,0.5f,true);
			mAsset_mc.addChild(mBg_mc);
			
			mMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"ReadyCompletedText");
			mAsset_mc.addChild(mMessage_mc);
		}
		
		private void StartAnimation()
		{
			// The laid-out scale is saved as the target; the message starts invisible at half of
			// that scale.
			float sx = mMessage_mc.scaleX;
			mMessage_mc.alpha = 0;
			Scale(mMessage_mc,sx * 0.5f);
			
			FadeIn(mMessage_mc,0.1f,0.2f,false,"linear");

			// Sound and vibration begin when the scale tween starts. When it ends, a MoveTo to the
			// message's own position keeps it still for a pause before Complete.
			ScaleTo(mMessage_mc,sx,0.3f,0.2f,false,"easeOutBack")
				.OnComplete(delegate {
					MoveTo(mMessage_mc,mMessage_mc.x,mMessage_mc.y,1.2f,0f,false,"easeOutExpo")
						.OnComplete(delegate {
							Complete();
						});
				})
				.OnStart(delegate {
					AudioManager.PlayAudioEvent("sfx_sys060_s");
					VibrateService.Start(1);
				});
		}
		
		//コンプリートコール
		private void Complete()
		{
			// Clearing the callback after the call makes any later Complete call do nothing.
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
				mCompleteCallback = null;
			}
		}
	}
}
