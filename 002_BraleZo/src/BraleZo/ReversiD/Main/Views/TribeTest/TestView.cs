/*
 * Runs the yes/no question screen. It fades in a plate with a footer skip button and shows
 * questions one at a time. Each answer and the skip go straight to the caller's callbacks. The
 * caller advances the screen by calling Question with the next 1-based number.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using DnSystem.DeAL;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.TribeTest
{
	public class TestView : AppDisplayObjectContainer
	{
		public TestView(string[] questions, Action<bool> answerCallbak, Action skipCallback)
		{
			mQuestions = questions;
			mAnswerCallback = answerCallbak;
			mSkipCallback = skipCallback;

			AddChildren();
			Layout();

			Question(1);
		}

		public override void Destroy()
		{
			mSkipButton.Destroy();
			base.Destroy();
		}

		public void Question(int to)
		{
			// The old question is captured in a local, so its hide callback destroys and removes
			// that instance even after mQuestion_mc is replaced.
			if (mQuestion_mc != null) {
				TestViewQuestion prev_mc = mQuestion_mc;
				prev_mc.Hide(() => {
					prev_mc.Destroy();
					mPlate_mc.removeChild(prev_mc);
				});
			}
			// Questions are numbered from 1: Question(1) shows mQuestions[0]. The total count is
			// passed so the question can show its position.
			mQuestion_mc = new TestViewQuestion(to, mQuestions.Length, mQuestions[to - 1], (yes) => {
				mAnswerCallback(yes);
			});
			mPlate_mc.addChild(mQuestion_mc);
			mQuestion_mc.x = 0f;
			mQuestion_mc.y = 537f;
			mQuestion_mc.Show();

			// Removing and re-adding the footer puts it back on top of the question just added.
			mPlate_mc.removeChild(mFooter_mc);
			mPlate_mc.addChild(mFooter_mc);
		}
		
		protected override void Layout()
		{
			base.Layout();

			// Content height leaves out a bottom strip of 231 design units scaled by SCALE_X. The
			// plate is centred in what remains.
			Rect content = LayoutUtils.CalculateContentRect(0, 231f * LayoutUtils.SCALE_X);
			float scale = content.width / 1024f;

			Scale(mPlate_mc, scale);
			mPlate_mc.x = (LayoutUtils.STAGE_W - mPlate_mc.width) * 0.5f;
			mPlate_mc.y = (content.height - mPlate_mc.height) * 0.5f;
		}

		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "TestView"));
			
			mPlate_mc = AsMovieClip(mAsset_mc, "plate_mc");

			mFooter_mc = AsMovieClip(mPlate_mc, "footer_mc");
			MovieClip skip_btn = AsMovieClip(mFooter_mc, "skip_btn");
			mSkipButton = new UIShiftDownButton(skip_btn, (sender) => {
				mSkipCallback();
			}, null);

			alpha = 0f;
			FadeIn(this, 0.2f, 0.1f, false, "linear");
		}

		Action<bool> mAnswerCallback;
		Action mSkipCallback;
		UIShiftDownButton mSkipButton;
		string[] mQuestions;

		MovieClip mPlate_mc;
		MovieClip mFooter_mc;
		TestViewQuestion mQuestion_mc;
	}
}
