/*
 * Shows one stamp as a full-screen modal, with its chat animation playing in a loop over a dark
 * background and its how-to-get text at the bottom. Only one instance exists at a time, held in a
 * static field: Create closes any previous one, and Dissmiss closes the current one. Appear locks
 * the main scene while the battle chat SWF bundle loads, then unlocks it and builds the views.
 * Tapping the background runs the close callback, which calls Dissmiss. Disappear stops the load
 * task and the animation, returns the text field to its cache and clears the callback.
 */
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using MovieClip = pumpkin.display.MovieClip;
using DisplayObjectContainer = pumpkin.display.DisplayObjectContainer;
using BraleZo.ReversiD.Caches;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class StampDetailViewController : AppViewController
	{
		// Field
		private StampModel mStamp;
		private UIButton mBg_btn;
		/// <summary>
		/// Callback run on a background tap. Disappear sets it to null, so later taps do nothing.
		/// </summary>
		private Action mCloseCallback;
		/// <summary>
		/// Handle of the endless animation coroutine. StopChat needs it, because the loop never
		/// ends by itself.
		/// </summary>
		private IEnumerator mPlayChatTask;
		private UnityTTFBitmapTextField mHowToGet_txt;

		/// <summary>
		/// 現在のコントローラ
		/// </summary>
		private static StampDetailViewController mCurrentController;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StampDetailViewController(DisplayObjectContainer container, StampModel stamp, Action closeCallback) : base(container)
		{
			mStamp = stamp;
			mCloseCallback = closeCallback;
		}

		/// <summary>
		/// コントローラ生成
		/// </summary>
		public static StampDetailViewController Create(StampModel stamp)
		{
			Dissmiss();

			// The callback routes a background tap through Dissmiss, so the static field is
			// cleared along with the view.
			mCurrentController = new StampDetailViewController(CameraHelper.ModalLayer, stamp, () => {
				Dissmiss();
			});

			mCurrentController.Appear(true);

			return mCurrentController;
		}

		/// <summary>
		/// コントローラ削除
		/// </summary>
		public static void Dissmiss()
		{
			// Disappear runs before Destroy, so views and coroutines are stopped first. Calling it
			// again with no modal open does nothing.
			if (mCurrentController != null) {
				mCurrentController.Disappear(true);
				mCurrentController.Destroy();
				mCurrentController = null;
			}
		}

		/// <summary>
		/// 表示
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		/// <summary>
		/// 表示開始
		/// </summary>
		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);
			// Views are added only after the chat SWF bundle has loaded. The scene stays locked
			// for the whole load.
			mAppearTask = Routine.Serial(
				LoadSwfBundles(LinkageSWF.BATTLE_CHAT),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddViews();
				})
			);
			UnityUtils.StartCoroutine(mAppearTask);
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public override void Disappear(bool animated)
		{
			StopAppearTask();
			RemoveViews();
			// Clearing the callback stops a later background tap from dismissing whatever
			// controller is current at that time.
			mCloseCallback = null;
			base.Disappear (animated);
		}

		/// <summary>
		/// ビュー表示
		/// </summary>
		private void AddViews()
		{
			AddBg();
			AddChat();
			AddHowToGet();
		}

		/// <summary>
		/// ビュー非表示
		/// </summary>
		private void RemoveViews()
		{
			RemoveHowToGet();
			StopChat();
			RemoveBg();
		}

		/// <summary>
		/// 背景追加
		/// </summary>
		private void AddBg()
		{
			var bg = new BackgroundView(BackgroundStyle.BLACK, 0.9f, true);
			// Inserted at index 0, so the background stays under the chat and the text added after
			// it.
			mView_mc.addChildAt(bg, 0);
			
			mBg_btn = new UIButton(bg, (btn) => {
				if (mCloseCallback != null) {
					// The null check covers taps after Disappear has cleared the callback.
					mCloseCallback();
				}
			});
			mBg_btn.SeClickEnabled = "sfx_sys004";
			mBg_btn.EnabledFrame = false;
			mBg_btn.PressedColor = Color.white;
		}

		/// <summary>
		/// 背景削除
		/// </summary>
		private void RemoveBg()
		{
			if (mBg_btn != null) {
				mBg_btn.Destroy();
				mBg_btn = null;
			}
		}

		/// <summary>
		/// ビュー追加
		/// </summary>
		private void AddChat()
		{
			MovieClip chat_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT, "chat_player");
			// The chat clip ignores input, so taps pass through to the background button
			// underneath.
			chat_mc.mouseEnabled = false;
			chat_mc.stopAll();
			mView_mc.addChild(chat_mc);

			chat_mc.scaleY = chat_mc.scaleX = LayoutUtils.SCALE_X;
			chat_mc.x = LayoutUtils.STAGE_W / 2.0f;
			chat_mc.y = LayoutUtils.STAGE_H / 2.0f;

			// The child to animate is found by the lower-cased stamp Id. If no child has that
			// name, nothing plays.
			MovieClip toggle_mc = chat_mc.getChildByName<MovieClip>(mStamp.Id.ToLower());
			if (toggle_mc != null) {
				toggle_mc.y = 0;

				mPlayChatTask = PlayChat(toggle_mc);
				UnityUtils.StartCoroutine(mPlayChatTask);
			}
		}

		/// <summary>
		/// チャット再生
		/// </summary>
		private IEnumerator PlayChat(MovieClip chat_mc)
		{
			chat_mc.gotoAndStop(1);
			while (true) {
				// Steps one frame per Unity frame. With totalFrames 10, it starts on 1, shows 2 to
				// 10, and at 10 resets to 1 before stepping on.
				if (chat_mc.currentFrame == chat_mc.totalFrames) {
					chat_mc.gotoAndStop(1);
				}
				chat_mc.gotoAndStop(chat_mc.currentFrame + 1);
				yield return null;
			}
		}

		/// <summary>
		/// チャット再生停止
		/// </summary>
		private void StopChat()
		{
			if (mPlayChatTask != null) {
				UnityUtils.StopCoroutine(mPlayChatTask);
				mPlayChatTask = null;
			}
		}

		/// <summary>
		/// 入手方法ビュー追加
		/// </summary>
		private void AddHowToGet()
		{
			// Stamps without HowToGet text show only the animation.
			if (mStamp.HowToGet == null) {
				return;
			}

			//テキスト
			TextFormat fmt = ReversidText.CreateFormat_JP(FMT.RODIN_WHITE_32);
			fmt.align = TextFieldAlign.CENTER;
			fmt.swfTTFLineMultiplier = 1.5f;

			// The text field comes from a shared cache, so the format and size are set again each
			// time before use.
			mHowToGet_txt = TTFCache.Get(TTFCacheKey.STAMP_HOW_TO_GET, fmt);
			mHowToGet_txt.textFormat = fmt;
			mHowToGet_txt.width  = 1024;
			mHowToGet_txt.height =  200;

			mView_mc.addChild(mHowToGet_txt);

			mHowToGet_txt.scaleY = mHowToGet_txt.scaleX = LayoutUtils.SCALE_X;
			// The height is read after scaling, so the block sits flush with the bottom of the
			// stage.
			mHowToGet_txt.y = LayoutUtils.STAGE_H - mHowToGet_txt.height;

			mHowToGet_txt.text = "＜入手方法＞\n" + mStamp.HowToGet;
			mHowToGet_txt.mouseEnabled = false;
		}

		/// <summary>
		/// 入手方法ビュー削除
		/// </summary>
		private void RemoveHowToGet()
		{
			if (mHowToGet_txt != null) {
				// The field goes back to the cache before it is detached, and the field is cleared
				// so a second call skips it.
				TTFCache.Cache(mHowToGet_txt);
				mView_mc.removeChild(mHowToGet_txt);
				mHowToGet_txt = null;
			}
		}
	}
}
