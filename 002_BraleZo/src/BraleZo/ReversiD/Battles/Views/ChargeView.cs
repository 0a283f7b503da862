/*
 * Shows the charge display for one board piece: a skill icon with an "x" multiplier number built
 * by SkillDisplayFactory, and two particle objects that play on charge and on max charge.
 * Initialize must run before ChargedValue or any Show/Hide method, because those read the display
 * objects it creates. Every Show/Hide method first stops the routine held in _showValueTask, and
 * the animated ones then store and start a new one, so only one guide animation runs at a time.
 * IsMax chooses between the plain fade-in and the max-charge flash. Reset and Destroy handle the
 * two particle objects passed to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Battles.Presentations;

/// <summary>
/// チャージビュー
/// </summary>
namespace BraleZo.ReversiD.Battles.Views
{
	public class ChargeView
	{
		/// <summary>
		/// The setter writes the value with two decimals into both number displays (1.5 becomes
		/// "x1.50") and then lays out the icon and number around the guide's centre. It needs
		/// Initialize to have run first, because it uses the display objects Initialize fills in.
		/// </summary>
		public float ChargedValue {
			get {
				return _chargeValue;
			}

			set {
				_chargeValue = value;

				var str = "x" + _chargeValue.ToString ("F2");

				_chargedValueNumberDisplay.String = str;
				_whiteEffectNumberDisplay.String = str;

				// Scale is forced back to 1 before width and height are read, so the layout uses
				// the guide at its base scale and not the 1.15 that ShowMaxValueTask leaves on it.
				_chargedValueGuide.scaleX = 1f;
				_chargedValueGuide.scaleY = 1f;

				// Example: a guide 100 wide and 40 high puts the icon container at (-54, -28),
				// which is up and to the left of the guide's centre.
				var skillIconX = -(_chargedValueGuide.width / 2f + 4);
				var skillIconY = -(_chargedValueGuide.height / 2f + 8);
				_skillIconContainer.x = skillIconX;
				_skillIconContainer.y = skillIconY;

				// The number sits 5 units to the right of the icon's right edge and 2 units above
				// the icon's top; with the icon at x = -54 and 30 wide, the number's x is -19.
				_chargedValueNumberDisplay.x = _skillIconContainer.width + 5 + skillIconX;
				_chargedValueNumberDisplay.y = -2 + skillIconY;
			}
		}

		/// <summary>
		/// Set from outside; ShowValue and ShowValue_OnCharge read it to choose the max-charge
		/// animation.
		/// </summary>
		public bool IsMax {
			get;
			set;
		}

		/// <summary>
		/// Both particle objects come from the constructor and are destroyed by Destroy.
		/// </summary>
		GameObject _particle_charge;
		GameObject _particle_charge_max;
		DisplayObjectContainer _chargedValueContainer;
		/// <summary>
		/// スキルを発動できる値になるまでこれが表示される
		/// </summary>
		DisplayObjectContainer _chargedValueGuide;
		DisplayObjectContainer _skillIconContainer;
		BitmapFontDisplay _chargedValueNumberDisplay;
		BitmapFontDisplay _whiteEffectNumberDisplay;

		/// <summary>
		/// The piece given to Initialize. Flash and FlashMax give it, with _offset, to
		/// SyncLocation3D so the particles follow the piece.
		/// </summary>
		DisplayObject _target;
		UnityEngine.Vector2 _offset;

		/// <summary>
		/// Holds the one guide animation that is running now. StopAllTask stops it before a new one
		/// replaces it.
		/// </summary>
		Routine2 _showValueTask = null;
		float _chargeValue = 0f;

		public ChargeView (GameObject particle_charge, GameObject particle_charge_max)
		{
			_particle_charge = particle_charge;
			_particle_charge_max = particle_charge_max;
		}

		/// <summary>
		/// The factory returns a dictionary with the keys "container", "guide", "skillIcon",
		/// "number" and "whiteEffect". Any container from an earlier call is taken off the display
		/// list first, so calling Initialize again does not leave two displays.
		/// </summary>
		public void Initialize (string skillUqId, string skillId, DisplayObjectContainer piece)
		{
			if (_chargedValueContainer != null) {
				_chargedValueContainer.RemoveFromDisplayList ();
			}
			_chargedValueContainer = null;

			var displays = SkillDisplayFactory.CreateSkillIconAndChargedValueBase (skillId, 38, 45);

			_chargedValueContainer = displays ["container"];
			_chargedValueGuide = displays ["guide"];
			_skillIconContainer = displays ["skillIcon"];
			_chargedValueNumberDisplay = displays ["number"] as BitmapFontDisplay;
			_whiteEffectNumberDisplay = displays ["whiteEffect"] as BitmapFontDisplay;

			// The piece's position is turned from its parent's space into global coordinates once.
			// The container does not follow the piece if the piece moves later.
			var location = piece.parent.localToGlobal (new UnityEngine.Vector2 (piece.x, piece.y));
			_chargedValueContainer.x = location.x;
			_chargedValueContainer.y = location.y;

			// The guide and the white number stay hidden until a Show method fades them in.
			_chargedValueGuide.visible = false;
			_whiteEffectNumberDisplay.visible = false;

			_target = piece;
			_offset = UnityEngine.Vector2.zero;
		}

		/// <summary>
		/// Stops the animation and destroys both particle objects. Their fields become null, so
		/// after this Flash and FlashMax end at once and Reset skips them.
		/// </summary>
		public void Destroy ()
		{
			StopAllTask ();

			UnityEngine.Object.Destroy (_particle_charge);
			_particle_charge = null;

			UnityEngine.Object.Destroy (_particle_charge_max);
			_particle_charge_max = null;
		}

		/// <summary>
		/// Stops the animation, turns both particle objects off and moves them to a fixed distant
		/// point, without destroying them.
		/// </summary>
		public void Reset ()
		{
			StopAllTask ();

			if (_particle_charge != null) {
				_particle_charge.SetActive (false);
				_particle_charge.transform.position = new Vector3 (1000, 1000, 1000);
			}
			if (_particle_charge_max != null) {
				_particle_charge_max.SetActive (false);
				_particle_charge_max.transform.position = new Vector3 (1000, 1000, 1000);
			}
		}

		/// <summary>
		/// Does all its work on the first step of iteration and then ends. It reuses or adds a
		/// SyncLocation3D so the charge particles follow the piece, turns them on, plays every
		/// child ParticleSystem and plays a sound event.
		/// </summary>
		public IEnumerator Flash ()
		{
			if (_particle_charge == null) {
				yield break;
			}
			var locSync = _particle_charge.GetComponent<SyncLocation3D> ();
			if (locSync == null) {
				locSync = _particle_charge.AddComponent<SyncLocation3D> ();
			}
			locSync.Target = _target;
			locSync.Offset = _offset;

			_particle_charge.SetActive (true);
			var ps = _particle_charge.GetComponentsInChildren<ParticleSystem> ();

			(ps.ToList ()).ForEach ((p) => {
				ParticleManager.PlayParticle (p, false);
			});

			AudioManager.PlayAudioEvent ("sfx_btl047");
		}

		/// <summary>
		/// Works the same way as Flash, but for the max-charge particles and with a different sound
		/// event.
		/// </summary>
		public IEnumerator FlashMax ()
		{
			if (_particle_charge_max == null) {
				yield break;
			}
			var locSync = _particle_charge_max.GetComponent<SyncLocation3D> ();
			if (locSync == null) {
				locSync = _particle_charge_max.AddComponent<SyncLocation3D> ();
			}
			locSync.Target = _target;
			locSync.Offset = _offset;

			_particle_charge_max.SetActive (true);
			var ps = _particle_charge_max.GetComponentsInChildren<ParticleSystem> ();

			(ps.ToList ()).ForEach ((p) => {
				ParticleManager.PlayParticle (p, false);
			});

			AudioManager.PlayAudioEvent ("sfx_btl048");
		}

		/// <summary>
		/// Slides the guide up through SyncPositionUp while it fades in. If IsMax is false, the
		/// guide's alpha goes from 0 to 1 and the white number stays hidden. If IsMax is true, it
		/// runs ShowMaxValueTask next to MaxValueLoopEffect, and that loop has no exit of its own.
		/// </summary>
		public void ShowValue ()
		{
			StopAllTask ();

			_showValueTask =
				Routine2.Parallel (
					SyncPositionUp (),
					(!IsMax) ?
						Tween.Create (0.0f, 1.0f, 0.4f, 0f, Easing.easeOutExpo)
							.OnStart (() => {
								_chargedValueGuide.alpha = 0f;
								_chargedValueGuide.visible = true;

								_whiteEffectNumberDisplay.visible = false;
							})
							.OnUpdate ((v) => {
								_chargedValueGuide.alpha = v;
							})
							.ToRoutine () :
						Routine2.Parallel (ShowMaxValueTask (), MaxValueLoopEffect ())
				);

			UnityUtils.StartCoroutine (_showValueTask);
		}

		/// <summary>
		/// Runs two tweens in a row. The first tween moves v from 0 to 1, so the scale 1.15 + 0.3v
		/// grows from 1.15 to 1.45 while the guide and the white number fade in. The second tween
		/// moves v back to 0, so the scale shrinks to 1.15 and only the white number fades out; the
		/// guide keeps alpha 1. OnComplete then fixes the scale at 1.15 and hides the white number.
		/// </summary>
		Routine2 ShowMaxValueTask ()
		{
			return Routine2.Serial (
				Tween.Create (0.0f, 1.0f, 0.1f, 0f, Easing.easeInOutExpo)
					.OnStart (() => {
						_chargedValueGuide.alpha = 0f;
						_chargedValueGuide.scaleX = 1f;
						_chargedValueGuide.scaleY = 1f;
						_chargedValueGuide.visible = true;

						_whiteEffectNumberDisplay.alpha = 0f;
						_whiteEffectNumberDisplay.visible = true;
					})
					.OnUpdate ((v) => {
						var scale = 1.15f + v * 0.3f;
						_chargedValueGuide.scaleX = scale;
						_chargedValueGuide.scaleY = scale;

						_chargedValueGuide.alpha = v;
						_whiteEffectNumberDisplay.alpha = v;
					})
					.ToRoutine (),
				Tween.Create (1.0f, 0.0f, 0.17f, 0f, Easing.easeInExpo)
					.OnUpdate ((v) => {
						var scale = 1.15f + v * 0.3f;
						_chargedValueGuide.scaleX = scale;
						_chargedValueGuide.scaleY = scale;

						_whiteEffectNumberDisplay.alpha = v;
					})
					.OnComplete (() => {
						_chargedValueGuide.scaleX = 1.15f;
						_chargedValueGuide.scaleY = 1.15f;

						_whiteEffectNumberDisplay.alpha = 0f;
						_whiteEffectNumberDisplay.visible = false;
					})
					.ToRoutine ()
			);
		}

		/// <summary>
		/// Makes the white number flash twice in a repeating cycle, counting steps in t. Because t
		/// starts at 12, the first flash begins after 19 idle steps. Each flash sets t to 0, and
		/// its nine increments leave t at 9, so later flashes come 23 idle steps apart: one
		/// trailing step plus the failed checks for t from 9 to 30. That makes a 32-step cycle.
		/// </summary>
		IEnumerator MaxValueLoopEffect ()
		{
			var t = 12;
			while (true) {
				if (t++ > 30) {
					t = 0;

					_whiteEffectNumberDisplay.visible = true;
					_whiteEffectNumberDisplay.alpha = 0f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 0.35f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 1f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 0.35f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 0f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 0.35f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 1f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 0.35f;

					t++;
					yield return null;
					_whiteEffectNumberDisplay.alpha = 0f;
					t++;
					_whiteEffectNumberDisplay.visible = false;
					yield return null;
				}
				yield return null;
			}
		}

		#region Effectのためのメソッド

		/// <summary>
		/// Shows the value briefly when a charge happens, with no slide, because y is pinned to 0.
		/// The guide fades in (or plays the max flash and then waits 0.13), stays for 0.4, then
		/// fades out and is hidden. There is no looping effect, so this routine ends by itself.
		/// </summary>
		public void ShowValue_OnCharge ()
		{
			StopAllTask ();

			_chargedValueGuide.y = 0;

			_showValueTask =
				Routine2.Serial (
					(!IsMax) ? 
						Tween.Create (0.0f, 1.0f, 0.4f, 0f, Easing.easeOutExpo)
							.OnStart (() => {
								_chargedValueGuide.alpha = 0f;
								_chargedValueGuide.visible = true;

								_whiteEffectNumberDisplay.visible = false;
							})
							.OnUpdate ((v) => {
								_chargedValueGuide.alpha = v;
							})
							.ToRoutine () :
						Routine2.Serial (ShowMaxValueTask (), Routine2.Wait (0.13f)),
					Routine2.Wait (0.4f),
					Tween.Create (1.0f, 0.0f, 0.4f, 0f, Easing.easeInExpo)
						.OnUpdate ((v) => {
							_chargedValueGuide.alpha = v;
						})
						.OnComplete (() => {
							_chargedValueGuide.alpha = 0f;
							_chargedValueGuide.visible = false;
						})
						.ToRoutine ()
				);

			UnityUtils.StartCoroutine (_showValueTask);
		}

		/// <summary>
		/// Slides the guide back down and fades it out at the same time. When the fade completes,
		/// the guide and the white number are both hidden, which also ends any flash that was still
		/// visible.
		/// </summary>
		public void HideValue ()
		{
			StopAllTask ();

			_showValueTask =
				Routine2.Parallel (
					SyncPositionDown (),
					Tween.Create (1.0f, 0.0f, 0.2f, 0f, Easing.easeInExpo)
						.OnUpdate ((v) => {
							_chargedValueGuide.alpha = v;
						})
						.OnComplete (() => {
							_chargedValueGuide.alpha = 0f;
							_chargedValueGuide.visible = false;

							_whiteEffectNumberDisplay.visible = false;
						})
						.ToRoutine ()
				);

			UnityUtils.StartCoroutine (_showValueTask);
		}

		/// <summary>
		/// 味方スキル発動の際には、ゲージが表示されていると邪魔になる場合があるので即表示を消すようにする。
		/// </summary>
		public void HideValue_Immediately ()
		{
			StopAllTask ();

			// The stopped routine may have been halfway through a fade, so alpha and visibility
			// are set directly here.
			_chargedValueGuide.alpha = 0f;
			_chargedValueGuide.visible = false;
			_whiteEffectNumberDisplay.visible = false;
		}
		#endregion

		/// <summary>
		/// Stops only the routine stored in _showValueTask. It does not touch the particle objects.
		/// </summary>
		void StopAllTask ()
		{
			if (_showValueTask != null) {
				_showValueTask.Stop ();
			}
		}

		/// <summary>
		/// OnStart puts y back to 0, so the slide always starts from the base position, even after
		/// HideValue was stopped partway through.
		/// </summary>
		IEnumerator SyncPositionUp ()
		{
			return 
				Tween.Create (0.0f, 1.0f, 0.4f, 0f, Easing.easeOutExpo)
					.OnStart (() => {
						_chargedValueGuide.y = 0;
					})
					.OnUpdate ((v) => {
						// 60pxぶん上にずらす
						_chargedValueGuide.y = -60f * v;
					})
					.ToRoutine ();
		}

		/// <summary>
		/// The target y goes from -60 to 0, and it is applied only when it is lower than the
		/// current y, so the guide only ever moves down. Example: if the guide was left at -20, it
		/// stays there until the target goes past -20. OnComplete then sets y to exactly 0.
		/// </summary>
		IEnumerator SyncPositionDown ()
		{
			return 
				Tween.Create (1.0f, 0.0f, 0.4f, 0f, Easing.easeOutExpo)
					.OnUpdate ((v) => {
						var y = -60f * v;
						if (_chargedValueGuide.y < y) {
							_chargedValueGuide.y = y;
						}
					})
					.OnComplete (() => {
						_chargedValueGuide.y = 0;
					})
					.ToRoutine ();
		}
	}
}
