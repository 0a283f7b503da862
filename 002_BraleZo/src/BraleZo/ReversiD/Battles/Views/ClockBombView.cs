/*
 * Draws the bomb-type countdown clock on the battle UI and animates its count-down, ignition and
 * explosion. The view delegates each Rotate step to a swappable ICountDownBehaviour. Initialize
 * and OnCompleteRotate install ClockBombCountDown once the count reaches 1, so the next rotation
 * turns the bomb graphic into the fire spinner. Fire then swaps in ClockBombHiding, flashes a
 * background overlay, fades the clock out and destroys it. The twn field holds the current show or
 * fire routine, and each new one stops the previous.
 */
using pumpkin.display;
using UnityEngine;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using System.Collections;
using System.Collections.Generic;
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
	public class ClockBombView : AbstractClockView
	{
		readonly MovieClip bomb_img;
		readonly MovieClip spinner,spinner_gra;
		public DisplayObject White_icon { get; private set; }
		public DisplayObject White_spinner { get; private set; }
		Routine2 twn;
		readonly MovieClip bomb_flash;
		
		public ClockBombView(GameObject target) : base(target)
		{
			MovieClip ring = View.getChildByName<MovieClip>("ring");
			bomb_img = ring.getChildByName<MovieClip>("bomb_img");
			spinner = ring.getChildByName<MovieClip>("ring");
			spinner_gra = spinner.getChildByName<MovieClip>("gra");
			White_spinner = spinner_gra.getChildByName("white");
			// The flash clip is created once per clock and stays hidden until Fire adds it to the
			// background layer.
			bomb_flash = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "bomb_flash");
			bomb_flash.visible = false;
			SwapImage(ClockBombViewGraphic.CLOCK);
		}
		
		public static IClockView Create(GameObject target, int initTime, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType) {
			// int.MaxValue is treated as no countdown. It becomes 0, so Initialize starts the
			// clock straight in the FIRE graphic.
			initTime = initTime != int.MaxValue ? initTime : 0;
			ClockBombView clock = new ClockBombView(target);
			clock.Initialize(initTime, skillType, protectionType, penetrateType);
			AbstractClockView.AddToDisplayList(clock);
			return clock;
		}
		
		protected override string assetName { get { return "bomb"; } }
		
		public override void Initialize (int initialCount, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType)
		{
			base.Initialize(initialCount, skillType, protectionType, penetrateType);
			// A count of 0 or 1 means the next Rotate is the bomb transition, so the bomb
			// behaviour replaces whatever the base installed.
			if(initialCount <= 1) _cdBehaviour = new ClockBombCountDown(this);
			//アニメーションを止めておく
			number.gotoAndStop(spinner_gra.totalFrames);
			
			// The number clip's first child is switched to the frame labelled with the lowercased
			// skill type. That child's first child then selects the protection subtype, using the
			// enum name as is, or the penetrate subtype in lowercase.
			var skillType_mc = number.getChildAt<MovieClip>(0);
			skillType_mc.gotoAndStop(skillType.ToString().ToLower());
			
			MovieClip subtype_mc = skillType_mc.getChildAt<MovieClip>(0);
			
			if (skillType == SkillType.PROTECTION) {
				subtype_mc.gotoAndStop(protectionType.ToString());
			} else if(skillType == SkillType.PENETRATE) {
				subtype_mc.gotoAndStop(penetrateType.ToString().ToLower());
			}
			
			// This can be null for subtypes without a white silhouette, which is why every later
			// use checks it.
			White_icon = subtype_mc.getChildByName<DisplayObject>("white");
			
			// At 0 the bomb is already lit: show the fire spinner and hide both white silhouettes
			// instead of drawing a number.
			if (initialCount == 0) {
				SwapImage(ClockBombViewGraphic.FIRE);
				if (White_icon != null) White_icon.visible = false;
				White_spinner.visible = false;
			} else {
				ChangeCount(initialCount);
			}

		}

		public override System.Collections.IEnumerator Show ()
		{
			// Places the view at the screen projection of its placeholder. It then fades alpha
			// from its current value to 1 over 1 s, and the view is added to the display list only
			// when the tween starts.
			Vector2 location = UnityUtils.WorldToScreen(PlaceHolder.transform.position);
			View.x = location.x;
			View.y = location.y;
			spinner.play();
			if (twn != null) twn.Stop();
			twn = Tween.Create(View.alpha, 1.0f, 1.0f, 0.0f, Easing.easeInOutExpo).
				OnStart(() => {
					    AddToDisplayList(this);
						View.visible = true;
					}).
				OnUpdate(v => View.alpha = v).ToRoutine();
			return twn;
		}
		
		public override void Hide()
		{
			// Stopping the tween first keeps a running fade-in from raising alpha again after the
			// view is hidden.
			if (twn != null) twn.Stop();
			//止める
			spinner.stop();
			UniSWFUtils.RemoveFromDisplayList(View);
			View.alpha = 0;
			View.visible = false;
		}
		
		public override void ChangeColor (string frameLabel)
		{
			base.ChangeColor(frameLabel);
			// Keeps the spinner graphic's frame in step with the color index chosen by the base
			// class.
			spinner_gra.gotoAndStop(_currentColorIndex);
		}
		
		public override Action<int> OnCompleteRotate {
			get {
				// Stores the new count. Reaching 1 arms the bomb transition for the next Rotate,
				// and reaching 0 starts blinking to signal that the bomb will fire.
				return (targetCount) => {
					_count = targetCount;
					if (targetCount == 1) _cdBehaviour = new ClockBombCountDown(this);
					if (targetCount == 0) this.StartBlink();
				};
			}
		}
		
		/// <summary>
		/// CLOCK shows the bomb image and stops the hidden spinner. FIRE shows the spinner and
		/// resets the number display to 0.
		/// </summary>
		public void SwapImage(ClockBombViewGraphic mode) {
			switch (mode) {
				
				case ClockBombViewGraphic.CLOCK:
					bomb_img.visible = true;
					spinner.visible = false;
					//止める
					spinner.stop();
					break;
				
				case ClockBombViewGraphic.FIRE:
					bomb_img.visible = false;
					spinner.visible = true;
					//新しくフレームをセット
					ChangeCount (0);
					break;
			}
		}
		
		public override IEnumerator Fire() {
			// Only a clock whose count has reached 0 can fire; otherwise an empty routine is
			// returned.
			if (_count > 0) return Routine2.Empty();
			if (twn != null) twn.Stop();
			// The steps run in order. First the hiding spin starts on its own coroutine and the
			// flash is shown at alpha 0 and made to follow the view. Next, the view fades to 0
			// over 0.6 s while the flash rises to 1 in 0.3 s and falls back to 0 in 0.2 s. Last,
			// the follow listener is removed and the clock is destroyed.
			twn = Routine2.Serial(
				Routine2.Func(() =>
				{
					_cdBehaviour = new ClockBombHiding(this);
					_cdBehaviour.Rotate();
					
					bomb_flash.visible = true;
					bomb_flash.alpha = 0;
					bomb_flash.addEventListener(CEvent.ENTER_FRAME, OnEnterFrameFlash);
					UniSWFUtils.AddToDisplayList(bomb_flash, true, Layer.BACKGROUND);
					Blink.StopBlink(View);
				}),
				Routine2.Parallel(
				Tween.Create(View.alpha, 0.0f, 0.6f, 0.0f, Easing.easeOutQuad).OnUpdate(v => View.alpha = v).ToRoutine(),
				Routine2.Serial(
					new []{
						Tween.Create(0.0f, 1.0f, 0.3f, 0.0f, Easing.easeInQuad).OnUpdate (v => bomb_flash.alpha = v).ToRoutine(),
						Tween.Create(1.0f, 0.0f, 0.2f, 0.0f, Easing.easeOutQuad).OnUpdate (v => bomb_flash.alpha = v).ToRoutine()
					}
				))
				,
				Routine2.Func(()=> {
					bomb_flash.removeAllEventListeners(CEvent.ENTER_FRAME);
					Destroy();
				}));
			return twn;
		}
		
		/// <summary>
		/// Runs every frame while the flash is on screen, so the flash tracks the clock even if the
		/// view moves.
		/// </summary>
		void OnEnterFrameFlash(CEvent e) {
			bomb_flash.x = View.x;
			bomb_flash.y = View.y;
		}
		
	}
	
	/// <summary>
	/// Bomb countdown step for going from 1 to 0: the clock shrinks, switches to the fire spinner
	/// and grows back, then its white silhouettes fade out.
	/// </summary>
	class ClockBombCountDown : ICountDownBehaviour {
		
		readonly ClockBombView _clock;
		
		public ClockBombCountDown(ClockBombView clock)
		{
			this._clock = clock;
		}
		
		/// <summary>
		/// Particle tint for the count-zero effect. Skill types not listed keep the prefab's own
		/// color.
		/// </summary>
		static readonly Dictionary<SkillType, Color> SkillTypeToColor = new Dictionary<SkillType, Color> {
			{ ReversiD.Common.SkillType.HEAL, new Color32(141, 215, 101, 255) },
			{ ReversiD.Common.SkillType.DAMAGE, new Color32(116, 104, 204, 255) },
			{ ReversiD.Common.SkillType.SUMMON, new Color32(235, 92, 78, 255) },
			{ ReversiD.Common.SkillType.BUFF, new Color32(247, 215, 101, 255) },
			{ ReversiD.Common.SkillType.PENETRATE, new Color32(247, 215, 101, 255) },
			{ ReversiD.Common.SkillType.POISON, new Color32(181, 71, 199, 255) },
			{ ReversiD.Common.SkillType.PROTECTION, new Color32(119, 194, 200, 255) },
		};
		
		public void Rotate ()
		{
			// The target count is read when Rotate starts and is applied through OnCompleteRotate
			// only after the last tween finishes.
			int targetCount = _clock.Count - 1;
			float initScale = _clock.InitScale;
			MovieClip view = _clock.View; //ローカル利用
			// A sound plays 0.2 s in, in parallel with the scale sequence.
			UnityUtils.StartCoroutine(Routine2.Parallel(
				//バウンド回転（回転速度合わせで効果音）
				Routine2.Then(0.2f,
					Routine2.Func(()=> AudioManager.PlayAudioEvent("sfx_btl043"))
					),
				Routine2.Serial(
				//前半 回転しながら縮む
				Tween.Create(1.0f, 0.0f, 0.35f, 0.0f, Easing.easeInQuad).OnUpdate (v => {
					// v runs from 1 to 0 over 0.35 s, so the clock shrinks from its initial scale
					// to nothing.
					view.scaleX = view.scaleY = initScale * v;
				}).ToRoutine(),
				//後半 回転しながら戻る
				Tween.Create(2.3f, 0.0f, 0.25f, 0.0f, Easing.easeOutQuad).OnStart (()=> {
					// The swap happens at the smallest point, so the graphic change is hidden. The
					// update then sets scale to initScale * v + initScale as v goes from 2.3 to 0,
					// which shrinks the clock from 3.3× to 1× its initial scale over 0.25 s. When
					// that finishes, the count-zero particle effect starts.
					_clock.SwapImage(ClockBombViewGraphic.FIRE);
					view.scaleX = view.scaleY = 1.5f;
					view.alpha = 1.0f;
				}).OnUpdate (v => view.scaleX = view.scaleY = initScale * v + initScale).OnComplete(() => UnityUtils.StartCoroutine(CountDownZeroEffect())).ToRoutine(),
				//シルエット消去
				Tween.Create(1.0f, 0.0f, 0.2f, 0.0f, Easing.easeOutQuad).OnUpdate (v => {
						// This last fade ends with OnCompleteRotate(targetCount). At 0, that
						// starts the blink that Fire later stops.
						if(_clock.White_icon != null) _clock.White_icon.alpha = v;
				        _clock.White_spinner.alpha = v;
				}).OnComplete(()=> _clock.OnCompleteRotate(targetCount)).ToRoutine()
				) //end of bound rotation
				));
		}
		
		IEnumerator CountDownZeroEffect()
		{
			// Loads the particle from an asset bundle and yields each frame until the loader is
			// done.
			var loader = AssetBundleUtils.LoadBattleParticle("ClockBombCountZero", true);
			while(loader.keepWaiting) yield return true;
				//Effect
			Vector3 potision = _clock.PlaceHolder.transform.position;
			var location = UnityUtils.WorldToScreen(potision);
			
			var asset = loader.GetAsset<GameObject>();
			// The particle is parented to the placeholder and also registered with the overlay
			// camera at the clock's screen position. Its rotation is then reset, its scale set to
			// 0.4, and it is tinted by skill type.
			var particle = UnityEngine.Object.Instantiate(asset, _clock.PlaceHolder.transform) as GameObject;
			OverlayParticlesCamera.AddGameObject(particle, location);
			particle.transform.localRotation = Quaternion.identity;
			particle.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			
			var skillType = _clock.SkillType;
			var ps = particle.GetComponent<ParticleSystem>();
			if (SkillTypeToColor.ContainsKey(skillType)) {
				ps.startColor = SkillTypeToColor[skillType];
			}
			
			// The effect removes itself after 2 s; nothing else keeps a reference to it.
			UnityEngine.Object.Destroy(particle, 2.0f);
		}
	}

	/// <summary>
	/// Final spin used by Fire: over 1 s the clock flips around its vertical axis while swelling
	/// and shrinking back.
	/// </summary>
	class ClockBombHiding : ICountDownBehaviour {
		
		readonly IClockView _clock;
		
		public ClockBombHiding(IClockView clock)
		{
			this._clock = clock;
		}
		
		public void Rotate()
		{
			float initScale = _clock.InitScale;
			MovieClip view = _clock.View; //ローカル利用
			
			// v eases from 4π to 0, so cos(v) goes through two full periods and scaleX changes
			// sign four times, which shows as a spin.
			UnityUtils.StartCoroutine(Tween.Create(Mathf.PI * 4.0f, 0.0f, 1.0f, 0.0f, Easing.easeInOutQuad).OnStart(() => {
			                                                                AudioManager.PlayAudioEvent("sfx_btl044");
			                                                                }).OnUpdate(v => {
				float width = Mathf.Cos(v);
				// Maps v from 0..4π onto 0..π, so sin(t) makes a single hump. For example, at v =
				// 2π: t = π/2, size = 2.5 and width = 1, so both scales are 2.5 × initScale. At
				// either end the size is 1.
				float t = v / Mathf.PI / 4.0f * Mathf.PI; //0~Mathf.PI * 4なので基準となる目標サイズを0.0f~Mathf.PIに直す
				float size = Mathf.Sin(t) * 1.5f + 1.0f;
				view.scaleX = width * initScale * size;
				view.scaleY = initScale * size;
			}).ToRoutine());
		}
	}

}
