/*
 * Shows the result reveal for the test: the type graphic pops in, then the character and its name.
 * It plays a voice line and ends by handing the character view to a callback. The constructor
 * builds and lays out the children, switches on the 3D and back 2D cameras and hides the main
 * background. It then starts a single serial coroutine that drives the whole sequence. Each pause
 * after the first can be skipped with a full-view button. Destroy stops that coroutine first, then
 * undoes the camera and background changes and releases the particle, cursor, skip button and
 * voice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Main.Helpers;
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
	public class RecommendView : AppDisplayObjectContainer
	{
		public RecommendView(TribeTestResult result, Action<CharacterView> completeCallback)
		{
			mResult = result;
			mCompleteCallback = completeCallback;

			AddChildren();
			Layout();

			CameraHelper.Activate3Ds(true);
			CameraHelper.ActivateBack2D(true);
			MainScene.Instance.HiddenBackground = true;

			StartAnimation();
		}

		public override void Destroy()
		{
			// The routine is stopped before the children are torn down, so a pending step can't
			// tween or touch objects that no longer exist.
			UnityUtils.StopCoroutine(mAnimatonRoutine);
			base.Destroy();

			StopVoice();

			CameraHelper.Activate3Ds(false);
			CameraHelper.ActivateBack2D(false);
			MainScene.Instance.HiddenBackground = false;

			RemoveParticle();
			RemoveTutorialCursor();
			DestroySkipButton();
		}

		protected override void Layout ()
		{
			base.Layout();

			// Vertical space excludes the download bar, so positions are fractions of the usable
			// height only.
			float height = LayoutUtils.STAGE_H - DownloadBarWithCommentView.ResizedHeight;

			LayoutUtils.ScaleToStageScale(mName_mc);
			mName_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mName_mc.y = height * 0.75f;
			mCharacter_mc.y = height * 0.5f;
			// The particle lives in the 3D layer, so the character's stage coordinates are turned
			// into a world position through the front 3D camera to keep the effect behind the
			// character.
			Vector3 p = CameraHelper.ToWorld(mCharacter_mc.x, mCharacter_mc.y, CameraHelper.Front3D.GetComponent<Camera>());
			mParticle_go.transform.localPosition = p;

			LayoutUtils.ScaleToStageScale(mType_mc);
			mType_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mType_mc.y = height * 0.5f;
		}

		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "RecommendView"));
			AddType();
			AddCharacter();
			AddParticle();
		}

		void AddType()
		{
			// The movie clip is chosen by result id, so each result needs a matching "Type_"
			// symbol in the tribe test library.
			string name = "Type_" + mResult.Id;
			mType_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, name);
			mAsset_mc.addChild(mType_mc);
			mType_mc.alpha = 0f;
		}

		void AddCharacter()
		{
			mCharacter_mc = new CharacterView();
			// Loading the character card runs as its own coroutine, alongside the reveal sequence.
			UnityUtils.StartCoroutine(mCharacter_mc.Show(mResult.CardId, false));
			mAsset_mc.addChild(mCharacter_mc);
			mCharacter_mc.ResizeToScreenSize(1f);
			mCharacter_mc.alpha = 0f;

			string name = "Chara_" + mResult.Id;
			mName_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, name);
			mAsset_mc.addChild(mName_mc);
			mName_mc.alpha = 0f;
		}

		void AddParticle()
		{
			AudioManager.PlayAudioEvent("sfx_sys032");
			mParticle_go = ParticleFactory.CreateTribeTest(CameraHelper.Back3DLayer);
		}

		void RemoveParticle()
		{
			if (mParticle_go != null) {
				UnityEngine.Object.Destroy(mParticle_go);
				mParticle_go = null;
			}
		}

		void RemoveTutorialCursor()
		{
			if (mCursor_mc != null) {
				mCursor_mc.Destroy();
				mCursor_mc = null;
			}
		}

		void StartAnimation()
		{
			// The order is: 0.3 s fixed pause, type reveal, skippable pause of up to 10 s,
			// character reveal, another skippable pause, then the callback. The callback receives
			// the still-live character view rather than a destroyed one.
			mAnimatonRoutine = Routine.Serial(
				Wait(0.3f, false),
				ShowType(),
				Wait(10.0f, true),
				ShowCharacter(),
				Wait(10.0f, true),
				Routine.Func(() => {
					mCompleteCallback(mCharacter_mc);
				})
			);
			UnityUtils.StartCoroutine(mAnimatonRoutine);
		}

		IEnumerator ShowType()
		{
			// The scale set by Layout is the tween target, so the clip can start from zero and
			// grow back to its laid-out size.
			float scale = mType_mc.scaleX;
			Scale(mType_mc, 0f);
			ScaleTo (mType_mc, scale, 0.3f, 0f, false, "easeInOutExpo"); 
			FadeIn(mType_mc, 0.3f, 0f, false, "linear");
			// Yielding once lets the serial routine move on while the tweens keep running on their
			// own.
			yield return null;
		}

		IEnumerator ShowCharacter()
		{
			AudioManager.PlayAudioEvent ("sfx_sys031");

			// Tweens still running on the type clip are removed first, so the fade-out isn't
			// fought by an unfinished fade-in.
			RemoveTweens (mType_mc);
			FadeOut(mType_mc, 0.1f, 0f, false, "linear");
			ScaleTo(mType_mc, 0f, 0.15f, 0f, false, "easeInOutExpo"); 
			float scale = mName_mc.scaleX;
			Scale(mName_mc, 0f);
			// The name starts after a 0.5 s delay, once the type clip has mostly shrunk away.
			ScaleTo(mName_mc, scale, 0.4f, 0.5f, false, "easeInOutExpo"); 
			FadeIn(mName_mc, 0.4f, 0.5f, false, "linear");
			mCharacter_mc.ZoomIn(0.3f, 0.1f);
			yield return new WaitForSeconds(0.1f);//ズームが始まってからボイスを鳴らす
			PlayVoice();
			yield return null;
		}

		IEnumerator Wait(float seconds, bool useSkip)
		{
			float count = 0f;
			// The wait counts frames rather than seconds: at a target of 60 fps, 10 s becomes 600
			// frames.
			float total = UnityEngine.Application.targetFrameRate * seconds;
			if (useSkip) {
				// Pressing the skip button jumps the counter to the total, so the loop ends on its
				// next check. The button is then removed at once.
				mSkipButton = new UIButton(this, (sender) => {
					count = total;
					DestroySkipButton();
				}, null);
				mSkipButton.PressedColor = Color.white;
			}
			while (count++ < total) {
				yield return null;
			}
			DestroySkipButton();
		}

		void DestroySkipButton()
		{
			if (mSkipButton != null) {
				mSkipButton.Destroy();
				mSkipButton = null;
			}
		}

		void PlayVoice()
		{
			// Any voice that is already playing is stopped first, so two lines never overlap.
			StopVoice();
			mVoiceAudioEvent = AudioUtils.PlayDiagnosisVoice(mResult.Id, false);
		}

		void StopVoice()
		{
			if (mVoiceAudioEvent != null) {
				mVoiceAudioEvent.Stop();
			}
		}
		
		Action<CharacterView> mCompleteCallback;
		TribeTestResult mResult;
		Routine mAnimatonRoutine;
		UIButton mSkipButton;
		MovieClip mName_mc;
		CharacterView mCharacter_mc;
		MovieClip mType_mc;
		GameObject mParticle_go;
		HandCursor mCursor_mc;
		AudioEvent mVoiceAudioEvent;
	}
}
