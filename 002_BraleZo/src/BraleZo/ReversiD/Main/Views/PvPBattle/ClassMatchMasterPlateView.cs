/*
 * Builds a class-match result plate with four category rows (variety, combo, control, beat-down),
 * each with an icon and a numeric label, and plays its reveal sequence. The constructor runs
 * Build, which loads the plate clip, anchors it, adds the four icons and leaves the container
 * hidden at zero scale. Show creates the labels from the Before counts, then chains a scale-in, a
 * count-up for the first category that grew, and a full-screen achievement animation for each
 * mastered category. Labels are placed from the icon positions, so Build must run before
 * AddStatuses.
 */
using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	public class ClassMatchMasterPlateView : AppDisplayObjectContainer
	{
		protected DisplayObjectContainer _mContainer_mc;
		/// <summary>
		/// This is the target scale of the show tween; easeOutBack briefly overshoots it before
		/// settling.
		/// </summary>
		private float VIEW_MAX_SCALE = 1f;

		protected MovieClip _Icon_Variety_mc;
		protected MovieClip _Icon_Combo_mc;
		protected MovieClip _Icon_Control_mc;
		protected MovieClip _Icon_BeatDown_mc;

		protected ClassMatchMasterStatusLabel mVarietyStatus_mc;
		protected ClassMatchMasterStatusLabel mComboStatus_mc;
		protected ClassMatchMasterStatusLabel mControlStatus_mc;
		protected ClassMatchMasterStatusLabel mBeatDownStatus_mc;

		private MovieClip _variety;
		private MovieClip _combo;
		private MovieClip _control;
		private MovieClip _beatdown;

		private GameObject particle_go;

		/// <summary>
		/// Holds only the dim overlay of the latest achievement animation, because each one
		/// reassigns it.
		/// </summary>
		private BackgroundView blackBg;

		public ClassMatchMasterPlateView()
		{
			Build();
		}

		public void Build()
		{
			MovieClip view = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "classMatchMaster");

			// スクリプトからpositionや回転等を変更しても再生時にリセットされないように初期値を保存しておく
			Vector2 basePos = new Vector2(view.x, view.y);

			// The clip's authored offset moves onto this container, and the clip itself sits at
			// the container origin.
			view.x = 0f;
			view.y = 0f;
			addChild(view);

			this.x = basePos.x;
			this.y = basePos.y;

			view.mouseChildrenEnabled = view.mouseEnabled = false;

			_mContainer_mc = view;

			// Shifts the plate up 100 units inside the container, after the base position has been
			// moved out.
			_mContainer_mc.y = _mContainer_mc.y - 100;

			// These named rows are the anchors for the icons created below.
			_variety = _mContainer_mc.getChildByName<MovieClip>("deckMaster");
			_combo 	= _mContainer_mc.getChildByName<MovieClip>("combinationMaster");
			_control = _mContainer_mc.getChildByName<MovieClip>("controlMaster");
			_beatdown = _mContainer_mc.getChildByName<MovieClip>("beatDownMaster");

			// Each icon is the same clip stopped on a different frame, 1 to 4 in row order, and
			// placed 134 left of and 10 above its row. For example, a row at (300, 50) gets its
			// icon at (166, 40).
			_Icon_Variety_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "icon_Master");
			_Icon_Variety_mc.gotoAndStop(1);
			_mContainer_mc.addChild(_Icon_Variety_mc);
			_Icon_Variety_mc.x = _variety.x - 134;
			_Icon_Variety_mc.y = _variety.y - 10;

			_Icon_Combo_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "icon_Master");
			_Icon_Combo_mc.gotoAndStop(2);
			_mContainer_mc.addChild(_Icon_Combo_mc);
			_Icon_Combo_mc.x = _combo.x - 134;
			_Icon_Combo_mc.y = _combo.y - 10;

			_Icon_Control_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "icon_Master");
			_Icon_Control_mc.gotoAndStop(3);
			_mContainer_mc.addChild(_Icon_Control_mc);
			_Icon_Control_mc.x = _control.x - 134;
			_Icon_Control_mc.y = _control.y - 10;

			_Icon_BeatDown_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "icon_Master");
			_Icon_BeatDown_mc.gotoAndStop(4);
			_mContainer_mc.addChild(_Icon_BeatDown_mc);
			_Icon_BeatDown_mc.x = _beatdown.x - 134;
			_Icon_BeatDown_mc.y = _beatdown.y - 10;

			// Stays hidden and at zero scale until Show's tween start callback reveals it and
			// grows it.
			_mContainer_mc.visible = false;

			_mContainer_mc.scaleX = _mContainer_mc.scaleY = 0;
		}

		/// <summary>
		/// AddStatuses and the routines for the count-up and the achievements are all built when
		/// Show is called, not when the returned routine runs. The routine scales in over 0.4 s,
		/// then runs the count-up through Routine2.Then with 0.5, then plays the achievements.
		/// </summary>
		public IEnumerator Show(ClassMatchRegistDTO classup)
		{
			AddStatuses(classup);

			return Routine2.Serial(
				Tween.Create(0f, VIEW_MAX_SCALE, 0.4f, delay:0f, easing: Easing.easeOutBack)
					.OnStart(() => 
					{
						_mContainer_mc.visible = true;
					})
					.OnUpdate((float v) => 
					{
						_mContainer_mc.scaleX = _mContainer_mc.scaleY = v;
					})
					.ToRoutine(),
				Routine2.Then(0.5f,
					UpdateMasterCount(classup)),
				AnimationGetMaster(classup));
		}

		// ラベル作成
		public void AddStatuses(ClassMatchRegistDTO classup)
		{
			// All labels share x 267, and each takes its icon's y plus 5. For example, an icon at
			// y 40 gives a label at y 45.
			float toX = 267;
			float adjustY = 5; // アイコンに座標合わせるための調整
			mVarietyStatus_mc = AddStatus(toX,_Icon_Variety_mc .y + adjustY, NumberStyle.SILVER164, classup.Variety_Before);
			mComboStatus_mc = AddStatus(toX, _Icon_Combo_mc.y + adjustY, NumberStyle.GOLD164, classup.Combo_Before);
			mControlStatus_mc = AddStatus(toX, _Icon_Control_mc.y + adjustY, NumberStyle.PURPLE164, classup.Control_Before);
			mBeatDownStatus_mc = AddStatus(toX, _Icon_BeatDown_mc.y + adjustY, NumberStyle.RED164, classup.BeatDown_Before);
		}

		// ラベル数字変更
		public IEnumerator UpdateMasterCount(ClassMatchRegistDTO classup)
		{
			// Categories are checked in a fixed order, and only the first one whose After exceeds
			// Before is animated. If no category grew, the method returns null.
			if(classup.Variety_After > classup.Variety_Before)
				return CountUpAnimation(mVarietyStatus_mc,classup.Variety_After,_Icon_Variety_mc);

			if(classup.Combo_After > classup.Combo_Before)
				return CountUpAnimation(mComboStatus_mc,classup.Combo_After,_Icon_Combo_mc);

			if(classup.Control_After > classup.Control_Before)
				return CountUpAnimation(mControlStatus_mc,classup.Control_After,_Icon_Control_mc);

			if(classup.BeatDown_After > classup.BeatDown_Before)
				return CountUpAnimation(mBeatDownStatus_mc,classup.BeatDown_After,_Icon_BeatDown_mc);

			return null;
		}

		public IEnumerator AnimationGetMaster(ClassMatchRegistDTO classup)
		{
			// Each mastered flag adds a 1.5 s wait and an achievement animation, and these play
			// one after another. Unmastered flags add an empty routine.
			return Routine2.Serial(
				(classup.MasterVariety ? AnimateMasterStatusAchievedAfterWait("All") : Routine2.Empty()),
				(classup.MasterCombo   ? AnimateMasterStatusAchievedAfterWait("God") : Routine2.Empty()),
				(classup.MasterControl ? AnimateMasterStatusAchievedAfterWait("Demon") : Routine2.Empty()),
				(classup.MasterBeatDown? AnimateMasterStatusAchievedAfterWait("Dragon") : Routine2.Empty())
				);
		}

		private IEnumerator AnimateMasterStatusAchievedAfterWait(string mcLabelName)
		{
			return Routine2.Serial(Routine2.Wait(1.5f), AnimateMasterStatusAchieved(mcLabelName));
		}

		private IEnumerator AnimateMasterStatusAchieved(string mcLabelName)
		{
			// The achievement view is added to the stage of the front 2D camera, found by object
			// name. It sits outside this plate and stays hidden until the first step runs.
			var overlay = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>().stage;

			var mc = new MasterStatusAchievedView(mcLabelName);
			mc.visible = false;
			overlay.addChild(mc);

			return Routine2.Serial(
				// 表示
				Routine2.Func(() => 
				{
					// The dim background is offset by minus the screen size and scaled by 4 so
					// that it covers the screen around the plate. It starts transparent and fades
					// in.
					blackBg = new BackgroundView(0.6f, true);
					blackBg.x = -Screen.width;
					blackBg.y = -Screen.height;

					this.Scale(blackBg, 4);
					blackBg.alpha = 0f;

					addChild(blackBg);
					mc.visible = true;

					mc.StartAnimation(()=>
					{
					});
				}),
				Routine2.Parallel(
					Tween.Create (0f, 1.0f, 0.2f, easing:Easing.easeInOutExpo)
						.OnUpdate(x => blackBg.alpha = x)
						.ToRoutine(),
					Routine2.Then(0.6f,
						Routine2.Func(() => 
						{
							// The particle is created through Routine2.Then with 0.6, running in
							// parallel with the 0.2 s dim fade.
							particle_go = Utils.ParticleFactory.CreateTribeTest(11);
						}))
				),

				// 待ち
				Routine2.Wait (3f),

				// 消す
				Routine2.Func(() => 
				{
					// The particle is destroyed after the 3 s hold and before the fade-out.
					GameObject.Destroy(particle_go);
				}),
				Tween.Create (1.0f, 0f, 0.1f, easing:Easing.easeInOutExpo)
					.OnUpdate(x => mc.alpha = x)
					.OnComplete(() =>
					{
						// Only the view's alpha is tweened. The dim background is removed at once
						// when that 0.1 s fade completes.
						removeChild(blackBg);	

						// 一応消して置く
						overlay.removeChild(mc);
					})
					.ToRoutine()
			);
		}


		private ClassMatchMasterStatusLabel AddStatus(float toX, float toY, NumberStyle style, int current)
		{
			var status = new ClassMatchMasterStatusLabel(style, current, toX, toY);
			// Only the number display joins the container; the label object is returned so that a
			// count-up can drive it.
			_mContainer_mc.addChild(status._numDisplay);

			return status;
		}

		private IEnumerator CountUpAnimation(ClassMatchMasterStatusLabel label, int count, MovieClip icon)
		{
			// The count-up, the icon glow and the sound start together, and the routine finishes
			// when the parallel set does.
			return Routine2.Parallel(
				label.CountUpAnimation(count),
				GrowAnimation(icon),
				Routine2.Func(() => 
				{
					AudioManager.PlayAudioEvent("sfx_sys052");
				}));
		}

		private IEnumerator GrowAnimation(MovieClip icon)
		{
			// A fresh clip is created on each call only to take its halo child, which is moved
			// into the plate container.
			var view = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR,"PromotionalBattle");
			var iconGlow_mc = view.getChildByName<MovieClip>("halo");
			_mContainer_mc.addChild(iconGlow_mc);
			iconGlow_mc.blendMode = 100;
			// For an icon at (166, 40), the halo is placed at (230.5, 97.5).
			iconGlow_mc.x = icon.x + 64.5f;
			iconGlow_mc.y = icon.y + 57.5f;
			iconGlow_mc.alpha = 0f;

			// The halo grows to scale 1.5 at alpha 0.5 over 0.15 s, then shrinks to zero over 0.3
			// s. It remains in the container afterwards at zero scale and alpha.
			return Routine2.Serial(  
				Routine2.Parallel(
					Tween.Create(0, 0.5f, 0.15f, easing: Easing.easeInOutQuad)
						.OnUpdate((float v) => {
							iconGlow_mc.alpha = v;
						})
						.ToRoutine(),
					Tween.Create(0, 1.5f, 0.15f, easing: Easing.easeInOutQuad)
						.OnUpdate((float v) => {
							iconGlow_mc.scaleX = iconGlow_mc.scaleY = v;
						})
						.ToRoutine()
				),
				Routine2.Parallel(
					Tween.Create(0.5f, 0, 0.3f, easing: Easing.easeInOutQuad)
						.OnUpdate((float v) => {
							iconGlow_mc.alpha = v;
						})
						.ToRoutine(),
					Tween.Create(1.5f, 0, 0.3f, easing: Easing.easeInOutQuad)
						.OnUpdate((float v) => {
							iconGlow_mc.scaleX = iconGlow_mc.scaleY = v;
						})
						.ToRoutine()
				)
			);
		}
	}
}
