/*
 * Shows one yes/no question of a quiz as a container built from the TRIBE_TEST asset, and passes
 * the player's choice to the answer callback given at construction. The constructor builds the
 * children and lays them out. Show slides the asset in from the right while fading in, and Hide
 * slides it out to the left while fading out. Both lock input first, and Show unlocks it only when
 * its slide ends.
 */
using System;
using pumpkin.display;
using pumpkin.geom;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.TribeTest
{

	public class TestViewQuestion : AppDisplayObjectContainer

	{

		private Action<bool> mAnswerCallback;
		private int mNo;
		private int mTotal;
		private UIShiftDownButton mYesButton;
		private UIShiftDownButton mNoButton;
		private MovieClip mCurrent_mc;
		private MovieClip mTotal_mc;
		private MovieClip mTxt_mc;

		public TestViewQuestion	(int no, int total, string question, Action<bool> answerCallbak)
		{
			mNo = no;
			mTotal = total;
			mAnswerCallback = answerCallbak;

			AddChildren();
			Layout();
		}


		public override void Destroy()
		{
			base.Destroy();

			mYesButton.Destroy();
			mNoButton.Destroy();
		}
		
		public void Show()
		{
			Lock(true);
			
			// Starting one container width to the right makes the move to x = 0 a slide in; input
			// stays locked for the 0.1 s delay plus the 0.2 s move.
			mAsset_mc.x = width;

			float delay = 0.1f;
			FadeIn(this, 0.1f, delay);
			MoveTo(mAsset_mc, 0, 0, 0.2f, delay).OnComplete( () => {
				Lock(false);
			} );

			AudioManager.PlayAudioEvent("sfx_sys006");
		}


		public void Hide(Action completeCallback)
		{
			Lock(true);
			
			FadeOut(this, 0.1f, 0);
			MoveTo(mAsset_mc, -width, 0, 0.2f, 0).OnComplete( () => {
			});
		}

		
		protected override void Layout()
		{
			base.Layout();
		}

		
		private void AddChildren()

		{

			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "TestViewQuestion"));

			mCurrent_mc	= AsMovieClip(mAsset_mc, "current_mc");
			mTotal_mc	= AsMovieClip(mAsset_mc, "total_mc");
			mTxt_mc		= AsMovieClip(mAsset_mc, "txt_mc");

			// Frames follow the question number: for question 3 of 10, current_mc and txt_mc stop
			// on frame 3 and total_mc on frame 10, so each question's text needs its own frame.
			mCurrent_mc.gotoAndStop(mNo);
			mTotal_mc.gotoAndStop(mTotal);
			mTxt_mc.gotoAndStop(mNo);

			/* yes_btn */
			var yesButton_mc = AsMovieClip(mAsset_mc, "yes_btn");
			mYesButton = new UIShiftDownButton(yesButton_mc, (sender) => {
				mAnswerCallback(true);
			});

			/* no */
			var noButton_mc = AsMovieClip(mAsset_mc, "no_btn");
			mNoButton = new UIShiftDownButton(noButton_mc, (sender) => {
				mAnswerCallback(false);
			});
			
			// Starts transparent so Show's FadeIn brings it up from zero.
			alpha = 0;
		}
	}
}
