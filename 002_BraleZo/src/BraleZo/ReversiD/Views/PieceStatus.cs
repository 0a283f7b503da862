/*
 * Shows a piece's status overlay: two skill icon slots and a PieceStatusLabel holding level,
 * tribe, attack and bonus multipliers. Buff and debuff multipliers are kept here, clamped, and
 * passed on to the label through SetBonus; Bonus is their product. SetATKBonus animates the
 * multiplier and the attack number toward values derived from BaseATK, and the target fields hold
 * the pending values so IsATKBonusChanged can ignore a request that repeats one. Show records the
 * y that the bounce in SetATKBonus returns to, so it should run first; Hide fades out and ends in
 * Reset.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
	public class PieceStatus : DisplayObjectContainer
	{
		/// <summary>
		/// Resting y recorded by Show; the bonus bounce starts and ends here.
		/// </summary>
		private float initialY;

		internal string UqID;

		public PieceStatusLabel label { get; private set; }

		public MovieClip primary { get; private set; }

		public MovieClip secondary { get; private set; }

		/// <summary>
		/// Unmodified attack value; attack shown after a bonus change is BaseATK times Bonus,
		/// rounded.
		/// </summary>
		public int BaseATK;

		/// <summary>
		/// Buff multiplier, never below 1 after SetBonus.
		/// </summary>
		private float _buffBonus = 1f;

		/// <summary>
		/// Debuff multiplier, never below 0 after SetBonus.
		/// </summary>
		private float _debuffBonus = 1f;

		/// <summary>
		/// Multiplier that the latest SetATKBonus is animating toward, which may still differ from
		/// _buffBonus mid-tween.
		/// </summary>
		public float _targetBuffBonus;

		public float _targetDebuffBonus;

		public PieceStatus()
		{
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "status");
			asset.name = "asset";

			addChild(asset);

			// Starts invisible and fully transparent; Show brings it in.
			alpha = 0f;
			visible = false;

			primary = asset.getChildByName<MovieClip>("skill_primary").getChildByName<MovieClip>("container");
			secondary = asset.getChildByName<MovieClip>("skill_secondary").getChildByName<MovieClip>("container");
			this.ResetSkillIcon();

			label = new PieceStatusLabel(asset.getChildByName<MovieClip>("label"));
			label.visible = false;

			addChild(label);
		}

		/// <summary>
		/// Returns the overlay to neutral: hidden, both multipliers at 1 and targets at 1, no
		/// blinking, empty skill slots and an emptied label.
		/// </summary>
		internal void Reset()
		{
			visible = false;
			SetBonus(1f, ExpressionType.BONUS);
			SetBonus(1f, ExpressionType.PENALTY);
			_targetBuffBonus = 1f;
			_targetDebuffBonus = 1f;
			StopBlinkSkillIcon();
			ResetSkillIcon();

			if (label != null)
			{
				label.Reset();
			}
		}

		internal void ResetSkillIcon()
		{
			// The slot frames are hidden along with their contents and only reappear when
			// SetSkillIcon fills a slot.
			primary.parent.visible = false;
			secondary.parent.visible = false;

			primary.removeAllChildren();
			secondary.removeAllChildren();
		}

		/// <summary>
		/// Adds an icon to the chosen slot, centred on the container by offsetting half its size,
		/// then scaled by 1.2; existing icons are not removed, so ResetSkillIcon must be called
		/// before replacing one.
		/// </summary>
		public void SetSkillIcon(string skillID, int lv, bool isPrimary)
		{
			var container = (isPrimary ? primary : secondary);
			container.parent.visible = true;

			var disp = SkillDisplayFactory.CreateSkillIconAndLv(skillID, lv, 9999, 38, 45);
			disp.x = -disp.width / 2;
			disp.y = -disp.height / 2;
			disp.scaleX = disp.scaleY = 1.2f;

			container.addChild(disp);
		}

		internal void StartBlinkBSSkillIcon()
		{
			if (primary == null) return;

			// Alpha is twice the scale clamped to 0–1, so at any scale from 0.5 up the icon is
			// fully opaque while it pulses.
			Blink.StartBlink(
				primary, 1f, 0.9f, 1.4f, (disp, v) =>
			                         {
				disp.scaleX = disp.scaleY = v;
				disp.alpha = UnityEngine.Mathf.Clamp01(v * 2);
			}, BlinkType.SOFT);
		}

		public void StopBlinkSkillIcon()
		{
			if (primary == null) return;

			Blink.StopBlink(primary);
			// Blinking leaves the scale wherever it stopped, so it is restored to 1 here.
			primary.scaleX = primary.scaleY = 1f;
		}

		public int Lv
		{
			set
			{
			    label.visible = true;
				label.Lv = value;
			}
		}

		public int Atk
		{
			get { return _atk; }
			set
			{
				_atk = value;
			    label.visible = true;
				label.Atk = value;
			}
		}

		/// <summary>
		/// Combined multiplier; for example a buff of 1.5 and a debuff of 0.8 give 1.2.
		/// </summary>
		public float Bonus
		{
			get { return _buffBonus * _debuffBonus;  }
		}
		
		/// <summary>
		/// Values are clamped before storing (buff to at least 1, debuff to at least 0), while the
		/// label receives the value as passed.
		/// </summary>
		public void SetBonus(float value, ExpressionType type)
		{
			if (type == ExpressionType.BONUS)
			{
				_buffBonus = UnityEngine.Mathf.Max(1f, value);
			}
			if (type == ExpressionType.PENALTY)
			{
				_debuffBonus = UnityEngine.Mathf.Max(0f, value);
			}
			label.SetBonus(value, type);
		}

		public BraleZo.ReversiD.Common.Tribe Tribe
		{
			set { label.visible = true; label.Tribe = value; }
		}

		private int _atk;

		/// <summary>
		/// Fades alpha from 1 to 0 over 0.7 seconds with no delay, then runs Reset, which also
		/// hides the overlay.
		/// </summary>
		public void Hide()
		{

			Tween.Create(1f, 0f, 0.7f, 0f, Easing.easeInOutExpo).
				OnUpdate(v => alpha = v).
				OnComplete(Reset).
				Play();
		}

		public IEnumerator Show(bool reqAnim)
		{
			// Captured when Show is called, not when the returned routine runs.
			initialY = y;
			return (!reqAnim
				? Routine2.Func(
					() =>
				    {
				        visible = true;
				        alpha = 1f;
				        if (label != null)
				        {
				            label.Show();
				        }
				    }
				)
				: Tween.
                    Create(0f, 1f, 0.7f, 0f, Easing.easeOutExpo).
						OnStart(() =>
								{
							        alpha = 0f;
							        visible = true;
						            if (label != null)
						            {
						                label.Show();
						            }
						        }).
						OnUpdate(v => alpha = v).
						ToRoutine()
				);
		}

		/// <summary>
		/// True only if the value differs from both the current and the pending multiplier of that
		/// type, so repeated requests during a running tween are skipped.
		/// </summary>
		public bool IsATKBonusChanged(float bonus, ExpressionType type)
		{
			var currentBonus = (type == ExpressionType.BONUS) ? _buffBonus : _debuffBonus;
			var targetBonus = (type == ExpressionType.BONUS) ? _targetBuffBonus : _targetDebuffBonus;
			return !ReversidUtils.IsEqualsFloat2(currentBonus, bonus) &&
			       !ReversidUtils.IsEqualsFloat2(targetBonus, bonus);
		}

		/// <summary>
		/// Lazy defers the body until the routine runs, so the start values and target are read at
		/// that time rather than at the call. Example: BaseATK 100, debuff 0.8, buff request 1.5
		/// gives nextBonus 1.2 and nextATK 120; the multiplier and attack number then tween
		/// together over 0.8 seconds after the delay.
		/// </summary>
		internal IEnumerator SetATKBonus(float bonus, float delay, ExpressionType type)
		{
			return Routine2.Lazy(
				() =>
				{
					float currentBonus;
					float nextBonus;
					if (type == ExpressionType.BONUS)
					{
						bonus = UnityEngine.Mathf.Max(1f, bonus);
						_targetBuffBonus = bonus;
						// Formatting with "F" rounds to two decimals, so the tween starts from the
						// value shown on the label.
						currentBonus = float.Parse(_buffBonus.ToString("F"));
						nextBonus = bonus * _debuffBonus;
					}
					else
					{
						bonus = UnityEngine.Mathf.Max(0f, bonus);
						_targetDebuffBonus = bonus; 
						currentBonus = float.Parse(_debuffBonus.ToString("F"));
						nextBonus = bonus * _buffBonus;
					}
					
					var currentATK = this._atk;
					var nextATK = UnityEngine.Mathf.RoundToInt(BaseATK * nextBonus);					
					// Only a buff bounces: up 40 from initialY in 0.1 seconds, back down in 0.25
					// seconds; a penalty runs an empty routine in its place.
					return Routine2.Then(
						delay,
						Routine2.Parallel(
						    type == ExpressionType.PENALTY
						        ? Routine2.Empty()
						        : Routine2.Parallel(
								Routine2.Serial
						            (
							            Tween.Create(initialY, initialY - 40f, 0.1f, 0, Easing.easeOutQuad)
								            .OnUpdate(v => y = v)
								            .ToRoutine()
									,
							            Tween.Create(initialY - 40f, initialY, 0.25f, 0, Easing.easeInQuad)
								            .OnUpdate(v => y = v)
								            .ToRoutine()
								)
							    ).EndTime(0.3f),
							Tween.Create(currentBonus, bonus, 0.8f, 0, Easing.easeInOutExpo).
									OnUpdate(v => SetBonus(v, type)).
									ToRoutine(),
							Tween.Create(currentATK, nextATK, 0.8f, 0, Easing.easeInOutExpo).
									OnUpdate(v => Atk = UnityEngine.Mathf.RoundToInt(v)).
									OnComplete(() =>
												{
							                        // Ends on exact values, since the per-frame rounding
							                        // can stop short of the target.
							                        SetBonus(bonus, type);
							                        Atk = UnityEngine.Mathf.RoundToInt(BaseATK * Bonus);
							                    }).
									ToRoutine()
						));
				}
			);
		}
	}
}
