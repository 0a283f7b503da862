/*
 * Lets the player page through every test result as a row of plates and pick one. The plates can
 * be moved with swipes, a finger drag or the prev/next buttons. Each plate carries a detail
 * button, and a badge marks the recommended result when there is one. mIndex is the centre of the
 * view's state. Change derives it from the result id and sets the target x of the plate row from
 * it. SlidePlates then tweens the row there and enlarges the current plate. Confirming passes the
 * chosen result to the completion callback. Retrying passes null. While it exists, the view
 * listens to the scene's swipe recognizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.tweener;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using DnSystem.DeAL;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.TribeTest
{
	public class SelectTribeView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Scale applied to every plate except the selected one, which is shown at full size.
		/// </summary>
		const float MIN_PLATE_SCALE = 0.8f;

		/// <summary>
		/// Unscaled plate size; Layout multiplies it by the content scale.
		/// </summary>
		readonly Vector2 PSD_PLATE_SIZE = new Vector2(702f, 851f);

		public SelectTribeView(bool isRecommended, CharacterView character_mc, List<TribeTestResult> results, TribeTestResult result, Action<TribeTestResult> completeCallback, Action<UIButton> detailCallback)
		{
			mIsRecommended = isRecommended;
			mCharacter_mc = character_mc;
			mResults = results;
			mResult = result;
			mCompleteCallback = completeCallback;
			mDetailCallback = detailCallback;

			AddChildren();
			Layout();

			MainScene.Instance.SwipeRecognizer.Register(OnSwipeEvent);

			Show();
		}

		public override void Lock (bool isLock)
		{
			base.Lock(isLock);
			// Unregistering always comes first. Unlocking then registers once, so repeated unlocks
			// never stack duplicate handlers.
			MainScene.Instance.SwipeRecognizer.Unregister(OnSwipeEvent);
			if (!isLock) {
				MainScene.Instance.SwipeRecognizer.Register(OnSwipeEvent);
			}
		}

		public override void Destroy()
		{
			base.Destroy();

			mOkButton.Destroy();
			mRetryButton.Destroy();
			for (int i = 0; i < mDetailButtons.Length; i++) {
				mDetailButtons[i].Destroy();
			}
			MainScene.Instance.SwipeRecognizer.Unregister(OnSwipeEvent);
		}

		public void Change(TribeTestResult toResult)
		{
			mResult = toResult;
			// Result ids are treated as 1-based positions in mResults: id 3 selects index 2.
			mIndex = mResult.Id - 1;
			// Plates sit (702 + 50) * i apart in unscaled units. For index 2 at a row scale of
			// 0.5, the row target moves left by 1504 * 0.5 = 752 from the centre position.
			mToPlateX = mCenterPlateX - mPlates[mIndex].x * mPlates_mc.scaleX;
			SlidePlates();
			mPageControl_mc.SelectedIndex = mIndex;
			PlayVoice(mResult.Id);
		}

		public bool EnabledOkButton {
			get {
				return mOkButton.Enabled;
			}
			set {
				mOkButton.Enabled = value;
			}
		}

		protected override void Layout()
		{
			base.Layout();

			Rect content = LayoutUtils.CalculateContentRect(0, DownloadBarWithCommentView.ResizedHeight);
			// Everything is scaled against a 1024-wide design, so a 512-wide content area halves
			// all sizes.
			float scale = content.width / 1024f;
			float height = content.height;
			float plateWidth = PSD_PLATE_SIZE.x * scale;
			float plateHeight = PSD_PLATE_SIZE.y * scale;

			mBody_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mBody_mc.y = height * 0.5f;

			Scale(mOk_btn, scale);
			Scale(mRetry_btn, scale);
			Scale(mTitle_mc, scale);
			Scale(mPrev_btn, scale);
			Scale(mNext_btn, scale);
			Scale(mPageControl_mc, scale);

			mRetry_btn.y = content.height * 0.02f;

			Scale(mPlates_mc, scale);
			// The title sits halfway between the top of the plate and the top of the content area.
			mTitle_mc.y = -plateHeight * 0.5f - (height - plateHeight) * 0.25f;

			mPageControl_mc.y = plateHeight * 0.5f;
			mPageControl_mc.x = mPageControl_mc.width * -0.5f;

			float top = mPageControl_mc.height + mPageControl_mc.y + 30f * scale;
			float bottom = height * 0.5f - top;
			// If the OK button doesn't fit between the page control and the bottom, it is shrunk
			// to 90% of the gap. Matching scaleX to scaleY keeps its proportions. For example, a
			// gap of 100 turns a 120-high button into one 90 high.
			if (bottom < mOk_btn.height) {
				mOk_btn.height = bottom * 0.9f;
				mOk_btn.scaleX = mOk_btn.scaleY;
			}
			mOk_btn.y = top + (bottom - mOk_btn.height) * 0.45f;

			mNext_btn.x = plateWidth * 0.5f;
			mPrev_btn.x = -plateWidth * 0.5f;

			float bottomScrollPixel = 3f;
			mRetryButton.Update(bottomScrollPixel);
			mOkButton.Update(bottomScrollPixel);
			mNextButton.Update(bottomScrollPixel);
			mPrevButton.Update(bottomScrollPixel);
		}

		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "SelectTribeView"));

			mRetry_btn = AsMovieClip(mAsset_mc, "retry_btn");
			mBody_mc = AsMovieClip(mAsset_mc, "body_mc");
			mTitle_mc = AsMovieClip(mBody_mc, "title_mc");

			AddPlates();

			mOk_btn = AsMovieClip(mBody_mc, "ok_btn");
			mNext_btn = AsMovieClip(mBody_mc, "next_btn");
			mPrev_btn = AsMovieClip(mBody_mc, "prev_btn");

			AddPageControl();
			AddRecommendBadge();

			InitButtons();

			mAsset_mc.alpha = 0f;
		}

		void AddPlates()
		{
			mPlates_mc = new DisplayObjectContainer ();
			// Inserted at index 0 so the plates draw beneath the title, buttons and page control.
			mBody_mc.addChildAt(mPlates_mc, 0);

			mPlates = new List<MovieClip>();
			mDetailButtons = new UIShiftDownButton[mResults.Count];

			int i = 0;
			mResults.ForEach((result) => {
				MovieClip plate_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "Result_" + result.Id);
				MovieClip detail_btn = LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "detail_btn");

				plate_mc.name = GetPlateName(result.Id);
				// Positions are in the row's unscaled space; the row itself is scaled in Layout.
				plate_mc.x = (PSD_PLATE_SIZE.x + 50f) * i;

				// The detail button's name carries the card id, so a handler that receives the
				// button can tell which plate it belongs to.
				detail_btn.name = result.CardId.ToString();
				detail_btn.x = 367f - detail_btn.width;
				detail_btn.y = 414f - detail_btn.height;

				Scale(plate_mc, MIN_PLATE_SCALE);

				plate_mc.addChild(detail_btn);
				mDetailButtons[i] = new UIShiftDownButton(detail_btn, mDetailCallback, null);
				mPlates_mc.addChild(plate_mc);
				mPlates.Add(plate_mc);

				i++;
			});
		}

		void AddPageControl()
		{
			mPageControl_mc = new PageControl(mResults.Count);
			mBody_mc.addChild(mPageControl_mc);
		}

		void AddRecommendBadge()
		{
			// The badge goes on the plate of the result passed to the constructor, looked up by
			// its plate name.
			if (mIsRecommended == false) {
				return;
			}
			MovieClip plate_mc = GetPlate(mResult);
			MovieClip badge_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "RecommendBadge");
			plate_mc.addChild(badge_mc);
			badge_mc.x = 231f;
			badge_mc.y = 54f;
		}

		void InitButtons()
		{
			mOkButton = new UIShiftDownButton(mOk_btn, (sender) => {
				Complete();
			}, null);
			// OK starts disabled; callers switch it on through EnabledOkButton.
			mOkButton.DisabledColor = Color.white;
			mOkButton.EnabledFrame = true;
			mOkButton.Enabled = false;

			mRetryButton = new UIShiftDownButton(mRetry_btn, (sender) => {
				// A null result is how a retry is reported to the completion callback.
				mResult = null;
				Complete();
			}, null);

			mNextButton = new UIShiftDownButton(mNext_btn, (sender) => {
				Next();
			}, null);

			mPrevButton = new UIShiftDownButton(mPrev_btn, (sender) => {
				Prev();
			}, null);
		}

		void OnSwipeEvent(object sender, SwipeGestureEventArgs args)
		{
			// Any gesture that doesn't move to a new plate ends with the row snapping back to the
			// current target.
			bool isSlide = true;

			switch (args.Type) {
				case GestureType.SWIPE_TO_RIGHT:
					// A successful Prev already slides through Change, so a slide is only needed
					// when there is no previous plate.
					isSlide = !Prev();
					break;
				case GestureType.SWIPE_TO_LEFT:
					isSlide = !Next();
					break;
				case GestureType.MOVING_FINGER:
					// While dragging, running tweens are dropped and the row follows the finger's
					// offset from the resting position.
					RemoveTweens(mPlates_mc);
					mPlates_mc.x = mToPlateX + args.Direction.x;
					isSlide = false;
					break;
			}

			if (isSlide) {
				SlidePlates();
			}
		}

		void SlidePlates()
		{
			int index = 0;
			foreach (MovieClip plate_mc in mPlates) {
				float scale = index == mIndex ? 1f : MIN_PLATE_SCALE;
				// Only the selected plate returns to full size. The last tween argument is true
				// here, unlike the one-off reveal tweens.
				ScaleTo(plate_mc, scale, 0.25f, 0f, true, "easeOutExpo");
				index++;
			}
			MoveTo(mPlates_mc, mToPlateX, mPlates_mc.y, 0.2f, 0f, true, "easeOutExpo");

			// Arrows are hidden at the ends of the list instead of being disabled.
			mNext_btn.visible = HasNext;
			mPrev_btn.visible = HasPrev;
		}

		void PlaySwapeSE()
		{
			AudioManager.PlayAudioEvent("sfx_sys006");
		}

		void Complete()
		{
			if (mCompleteCallback != null) {
				mCompleteCallback(mResult);
			}
		}

		string GetPlateName(int id)
		{
			return "plate_" + id + "_mc";
		}

		MovieClip GetPlate(TribeTestResult result)
		{
			string name = GetPlateName(result.Id);
			return AsMovieClip(mPlates_mc, name);
		}

		bool Prev()
		{
			if (HasPrev == false) {
				return false;
			}
			mIndex--;
			// mResult and mIndex are kept in step here; Change derives the index again from the
			// id.
			mResult = mResults[mIndex];
			PlaySwapeSE();
			Change(mResult);
			return true;
		}

		bool Next()
		{
			if (HasNext == false) {
				return false;
			}
			mIndex++;
			mResult = mResults[mIndex];
			PlaySwapeSE();
			Change(mResult);
			return true;
		}

		bool HasPrev {
			get { return mIndex > 0; }
		}

		bool HasNext {
			get { return mIndex < mResults.Count - 1; }
		}

		void Show()
		{
			// Change here places the row and the page control on the initial result and starts its
			// voice.
			Change(mResult);

			if (mCharacter_mc != null) {
				// The character view handed over from the reveal is re-parented here, drifts up 50
				// while hiding, and is destroyed when the hide finishes.
				addChild(mCharacter_mc);
				mCharacter_mc.MoveTo(mCharacter_mc, mCharacter_mc.x, mCharacter_mc.y - 50f, 0.4f, 0f, false, "easeOutExpo");
				mCharacter_mc.Hide(0.4f, 0.5f, 0.1f)
					.OnComplete (() => {
						mCharacter_mc.Destroy();
					});
			}
			FadeIn(mAsset_mc, 0.4f, 0.4f, false, "linear"); 

			float scale = mTitle_mc.scaleX;
			// The title starts at three times its laid-out size and shrinks back in after a 0.4 s
			// delay.
			Scale(mTitle_mc, scale * 3f);
			ScaleTo(mTitle_mc, scale, 0.25f, 0.4f, false, "easeOutExpo");
		}

		void PlayVoice(int id)
		{
			StopVoice();
			mVoiceAudioEvent = AudioUtils.PlayDiagnosisVoice(id, true);
		}
		
		void StopVoice()
		{
			if (mVoiceAudioEvent != null) {
				mVoiceAudioEvent.Stop();
			}
		}

		bool mIsRecommended;
		Action<TribeTestResult> mCompleteCallback;
		Action<UIButton> mDetailCallback;
		List<TribeTestResult> mResults;
		TribeTestResult mResult;

		List<MovieClip> mPlates;
		float mCenterPlateX;
		float mToPlateX;
		int mIndex;

		UIShiftDownButton mOkButton;
		UIShiftDownButton mRetryButton;
		UIShiftDownButton mNextButton;
		UIShiftDownButton mPrevButton;
		UIShiftDownButton[] mDetailButtons;
		
		MovieClip mBody_mc;
		MovieClip mTitle_mc;
		MovieClip mRetry_btn;
		MovieClip mOk_btn;
		DisplayObjectContainer mPlates_mc;
		MovieClip mPrev_btn;
		MovieClip mNext_btn;
		PageControl mPageControl_mc;
		CharacterView mCharacter_mc;
		AudioEvent mVoiceAudioEvent;
	}
}
