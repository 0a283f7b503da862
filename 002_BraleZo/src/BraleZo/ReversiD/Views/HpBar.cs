/*
 * Drives one side's battle HP bar: a scaled bar body with a lagging diff strip, a current/total
 * number readout, an overlay for raised max HP, protection shield effects and running damage and
 * heal totals beside the bar. Create builds it from the SWF asset, and Initialize must run before
 * any update because it sets Total, the readout, the total displays, the progress list and the
 * turn source. Damaged is the main entry: it splits incoming damage by pValue into a blocked share
 * and a final share, lowers Current through its setter (which also recolours the bar), and returns
 * a parallel routine of bar tweens, number updates, particles, sounds and player or boss
 * reactions. Protection is kept as flags from one-shot protections and from kept skills, and their
 * union picks the shield frame.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class HpBar : DisplayObjectContainer {
		/// <summary>
		/// Shared by every bar, so consecutive protected-damage numbers tilt in alternating
		/// directions across both sides.
		/// </summary>
		private static int protextionFxCount;

		public HpBar Opposite { get; set; }

		/// <summary>
		/// Its scaleX is the fill fraction of the bar, 0 to 1; it holds the highlight and the
		/// coloured body.
		/// </summary>
		protected MovieClip _flex;
		internal MovieClip flex_white;
		internal MovieClip flex_body;
		/// <summary>
		/// diff trails the body to show the HP span just lost (pink) or gained (green); exp's
		/// scaleX is the share of Total added above the original max.
		/// </summary>
		private MovieClip diff, exp;
		internal MovieClip asset;
		internal MovieClip protection;
		internal MovieClip protection_light;
		internal MovieClip counter;

		protected DisplayObjectContainer _numberContainer;
		protected readonly int HeadOffset = 1;

		/// <summary>
		/// Fraction of Total at or below which the body turns red; static and writable, so a change
		/// affects every bar.
		/// </summary>
		internal static float WARNING_THRESHOLD = 0.25f;
		public static readonly float BAR_CHANGE_DURATION = 0.4f;

		/// <summary>
		/// Unscaled width of the "bg" child, used to right-align the readout and by GetWidth.
		/// </summary>
		private int wholeWidth;
		private DisplayObject slash;

		/// <summary>
		/// Running bar animation; it is stopped before a new one starts so two tweens never drive
		/// the same scales.
		/// </summary>
		private Routine2 twn;
		private TotalDMGDisplay totalDmgDisp_red;
		private TotalDMGDisplay totalDmgDisp_green;

		public PlayerType Type { get; private set; }
		/// <summary>
		/// Target max after all requested expansions; ExpandTotalHP starts from this rather than
		/// Total, so a call made mid-tween builds on the pending target.
		/// </summary>
		private int lastUpdateTotalHp;
		private Routine2 exphpTween;

        /// <summary>
        /// Damage numbers still on screen during calculation; their count spreads out
        /// ProtectionDestination.
        /// </summary>
        private List<DisplayObject> _progressDmgDisp;
        protected GameMaster _gameMaster;

		/// <summary>
		/// currentType collects flags from AddProtection until RemoveProtection; keepProtectionType
		/// is rebuilt from keepProtectionSkills. The shield shows their union.
		/// </summary>
		private ProtectionType currentType;
		private ProtectionType keepProtectionType;
		private List<ISkill> keepProtectionSkills;

		/// <summary>
		/// Looks up the named children of the asset, which must all exist, then sets the default
		/// colours (pink diff, yellow body), zero-width exp and a hidden shield.
		/// </summary>
		private HpBar(MovieClip asset) {
			this.asset = asset;
			asset.name = "hpbar_asset";
			addChild(asset);

			// Read before any scaling of the asset, so it stays in unscaled asset units.
			wholeWidth = (int)asset.getChildByName("bg").width;

			diff = asset.getChildByName<MovieClip>("diff");
			diff.gotoAndStop(HPBarColor.PINK.ToString().ToLower());

			_flex = asset.getChildByName<MovieClip>("flex");
			flex_white = _flex.getChildByName<MovieClip>("highlight");
			flex_white.visible = false;
			flex_white.blendMode = BlendMode.ADD;
			flex_body = _flex.getChildByName<MovieClip>("bar");
			flex_body.gotoAndStop(HPBarColor.YELLOW.ToString().ToLower());

			exp = asset.getChildByName<MovieClip>("exp");
			exp.width = 0;

			_numberContainer = new DisplayObjectContainer(){ name = "numberContainer"};
			_numberContainer.y = -5;
			asset.addChild(_numberContainer);
			this.slash = asset.getChildByName("slash");

			protection = asset.getChildByName<MovieClip>("protection");
			protection.gotoAndStop(1);
			protection_light = protection.getChildByName<MovieClip>("protection_light");
			counter = protection.getChildByName<MovieClip>("counter");
			currentType = ProtectionType.UNKNOWN;
			keepProtectionType = ProtectionType.UNKNOWN;
			keepProtectionSkills = new List<ISkill>();
			HideProtectionEffect();

		}

		public static HpBar Create() {
			var r = new HpBar(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_HP_BAR, "hpbar"));
			return r;
		}

		public override string ToString() {
			return string.Format("HPBar[{0}]", parent != null ? parent.name : string.Empty);
		}

		/// <param name="current">現在のHP</param>
		/// <param name="total">HPの上限</param>
		/// <param name="original">オリジナルのHPの上限</param>
		public void Initialize(int current, int total, int original, PlayerType type, GameMaster gameMaster = null) {
            // Total must be set before Current, because the setter clamps to Total and picks the
            // colour from it; Initialize(1200, 1000, …) leaves Current at 1000.
            this.Total = total;
			lastUpdateTotalHp = total;

            this.originalTotal = original;
            this.Current = current;
            // The Current setter just moved the old value into Previous; resetting it means the
            // first bar update starts with no delta.
            this.Previous = current;

            Type = type;

            CreateHPNumberDisplay(current);

            this.diff.scaleX = this.Per;
            this._flex.scaleX = this.Per;
            // Example: total 1200 with original 1000 gives 200/1200 ≈ 0.167 of the bar drawn as
            // expanded.
            this.exp.scaleX = (float) (this.Total - this.originalTotal) / (float) this.Total;

			// Destroys displays from an earlier Initialize so reinitialising leaves none behind.
			if (totalDmgDisp_red != null) totalDmgDisp_red.Destroy();
			// The side comes from whether the parent is a PlayerUI, not from the type argument, so
			// the bar should be added to its parent first or it counts as BOSS.
			totalDmgDisp_red = new TotalDMGDisplay(0, NumberStyle.RED126, 100, parent is PlayerUI ? PlayerType.PLAYER : PlayerType.BOSS);
			if (totalDmgDisp_green != null) totalDmgDisp_green.Destroy();
			totalDmgDisp_green = new TotalDMGDisplay(0, NumberStyle.GREEN126, 100, parent is PlayerUI ? PlayerType.PLAYER : PlayerType.BOSS);

            _progressDmgDisp = new List<DisplayObject>();
            currentType = ProtectionType.UNKNOWN;
            keepProtectionType = ProtectionType.UNKNOWN;
            keepProtectionSkills = new List<ISkill>();
            HideProtectionEffect();

            _gameMaster = gameMaster;
            // Without a GameMaster, a stand-alone one with TurnCount 1 is made so ShowDMGNum
            // always has a turn to tag totals with.
            if (_gameMaster==null) {
                _gameMaster = new GameMaster(null,null,null);
                _gameMaster.TurnCount = 1;
            }
		}

		/// <summary>
		/// Releases only the two total displays and clears their references; the timer and position
		/// methods then skip them.
		/// </summary>
		public void Destroy() {
			if (totalDmgDisp_red != null) {
				totalDmgDisp_red.Destroy();
			}
			totalDmgDisp_red = null;
			if (totalDmgDisp_green != null) {
				totalDmgDisp_green.Destroy();
			}
			totalDmgDisp_green = null;
		}

        public void ResetTotalDispTimer() {
			if (totalDmgDisp_red != null) {
				totalDmgDisp_red.ResetAndStartHideTimer();
			}
			if (totalDmgDisp_green != null) {
				totalDmgDisp_green.ResetAndStartHideTimer();
			}
		}

		public void SyncTotalDmgDispPos() {
			if (totalDmgDisp_red != null) {
				// Each display positions itself relative to this bar.
				totalDmgDisp_red.SetLocation(this);
			}
			if (totalDmgDisp_green != null) {
				totalDmgDisp_green.SetLocation(this);
			}
		}

        private void Layout() {
            // Right-aligns the readout inside the unscaled bar width with a 10-unit margin; it
            // runs after each rebuild because the readout width changes with the digits.
            this._numberContainer.x = this.wholeWidth - this._numberContainer.width - 10;
        } 

        public int GetWidth() {
            // On-screen width: unscaled width times the asset's scale, rounded.
            return
                Mathf.RoundToInt(
                    this.wholeWidth*this.asset.scaleX
                    );
        }

		/// <summary>
		/// Sets the initial position. Call this method after HPBar object has added to stage.
		/// </summary>
		/// <param name="initX">Init x.</param>
		public void SetPosition(float initX, float initY) {
			x = initX;
			y = initY;

			// Stored as the base that Translate offsets from.
			InitPosition = new Vector2(initX, initY);
		}

		public void Translate(float dx, float dy) {
			// Offsets are absolute from the base and do not accumulate: after SetPosition(100,
			// 50), Translate(10, 0) twice leaves x at 110.
			x = InitPosition.x + dx;
			y = InitPosition.y + dy;
		}

		Vector2 InitPosition;

		public int Total { get; private set; }
		/// <summary>
		/// True once max HP differs from the original, which switches the readout to the larger
		/// expanded style.
		/// </summary>
		private bool IsExpandTotal {
			get { return originalTotal != Total; }
		}

		private int originalTotal;

		/// <summary>
		/// Previous is the value before the last Current assignment; UpdateBar uses
		/// Previous→Current for its delta and for counting numbers.
		/// </summary>
		private int Previous,current;

		public int Current {
			get { return current; }
			private set { 
				this.Previous = this.current;
				// With Total 1000: 250 and below is red, 251 to 500 orange, above 500 yellow;
				// values outside 0..Total are clamped first.
				this.current = Mathf.Clamp(value, 0, Total);
				if (this.current <= Total * WARNING_THRESHOLD) {
					flex_body.gotoAndStop(HPBarColor.RED.ToString().ToLower());
				} else if (this.current <= Total * 0.5f) {
					flex_body.gotoAndStop(HPBarColor.ORANGE.ToString().ToLower());
				} else {
					flex_body.gotoAndStop(HPBarColor.YELLOW.ToString().ToLower());
				}
			}
		}
        public bool IsFullHP {
            get { return this.Current == this.Total; }
        }
        public float  Per {
            get { return Mathf.Clamp01((float)current / (float)Total); }
        }

        /// <summary>
        /// Tweens Total linearly over one second from the last target to target+increase, rescaling
        /// diff, body and exp each frame because Per depends on Total. Example: 1000 plus 200 is
        /// 1100 halfway; Current is unchanged, so the fill shrinks. The caller must run the
        /// returned routine.
        /// </summary>
        public IEnumerator ExpandTotalHP(int increase) {
            if (exphpTween != null) {
				exphpTween.Stop();
			}
			exphpTween = null;

            var total_begin = lastUpdateTotalHp;
			lastUpdateTotalHp += increase;

			System.Action<float> f = (value) => {
				Total = Mathf.RoundToInt(total_begin + increase * value);

				diff.scaleX = this.Per;
				_flex.scaleX = this.Per;

                exp.scaleX = (float) (this.Total - this.originalTotal) / (float) this.Total;
            };
            exphpTween = Tween.Create(0f, 1f, 1f, 0, Easing.linear)
				.OnUpdate(v => {
					f(v);
					CreateHPNumberDisplay(this.Current, this.Total);
				})
				.OnComplete(() => f(1f))
				.ToRoutine();

			return exphpTween;
        }

		/// <summary>
		/// Jumps straight to a value; stopping the running tween keeps it from overwriting these
		/// scales on its next frame.
		/// </summary>
		public void Update_WithoutAnim(int curr) {
			Current = curr;
			var per = Per;
			diff.scaleX = per;
			_flex.scaleX = per;
			CreateHPNumberDisplay(Current);
			if (twn != null) twn.Stop();
		}

		public IEnumerator RecoverHP(int recoverHP) {
			// Zero recovery returns at once, with no green flash or heal effect; otherwise it is a
			// HEAL through Damaged, which negates the amount so Current rises.
			if (recoverHP == 0) return Routine2.Empty();
			return Damaged(null, recoverHP, 0, SkillDamageType.HEAL, -1);
		}

		/// <summary>
		/// Over 2.5 seconds the scales run from their current fill down to 0 while Current and the
		/// readout follow; the completion step forces exactly 0.
		/// </summary>
		public IEnumerator TransitionToZero() {
			var s = _flex.scaleX;
			var cur = Current;
			var twn = Tween.Create(1f, 0f, 2.5f, 0f, Easing.easeInOutExpo)
					.OnUpdate(v => {
						v *= s;
						Current = Mathf.RoundToInt(cur * v);
						this.diff.scaleX = _flex.scaleX = v;
						CreateHPNumberDisplay(Current);
					})
					.OnComplete(() => {
						this.diff.scaleX = _flex.scaleX = 0;
						Current = 0;
						CreateHPNumberDisplay(Current);
					})
					.ToRoutine();
			return twn;
		}

        /// <summary>
        /// Routine2.Lazy defers the body until the routine runs, so Current, Previous and the
        /// scales are read then rather than when Damaged builds the routine.
        /// </summary>
        protected virtual IEnumerator UpdateBar(SkillDamageType fxType, int dmg, bool hasProtection) {

			var r = Routine2.Lazy(() => {
                // Unprotected damage adds to the totals at once; protected damage adds the same
                // amount 0.7 seconds later in the last parallel branch.
                if (!hasProtection) {
                    ShowDMGNum(-dmg);
                }
                // An empty bar gets no animation.
                if (_flex.scaleX == 0) {
					return Routine2.Empty();
				}

				var diff_d = Current - Previous;

				var per = Per;

                // Example: a delta of 3000 gives 0.3 s; 500 gives 0.05, clamped up to 0.1; 8000
                // gives 0.8, clamped down to 0.5.
                var durationF = Mathf.Abs(diff_d)*0.0001f; // 1 per 10000
                durationF = Mathf.Clamp(durationF, 0.1f, 0.5f);

                // isD means the diff strip is ahead of the new fill, i.e. HP fell: the body drops
                // in 0.2 s and the diff strip follows over durationF. On a gain the roles swap, so
                // the diff jumps ahead and the body fills over durationF.
                bool isD =  diff.scaleX > per;
				float duration_diff = isD ? durationF : 0.2f;
                float duration_bar = isD ? 0.2f : durationF;
				float fade_diff = isD ? 1f : 0f;
				float fade_bar = isD ? 0f : 1f;

				var begin_diff = diff.scaleX;
				if (twn != null) twn.Stop();
				twn = Routine2.Parallel(// HPバーのdiffアニメーションです。FXタイプによって長さとタイミングが違います。
                    Tween.Create(begin_diff, per, duration_diff, fade_diff, Easing.linear)
						.OnUpdate(v => {
							diff.scaleX = v;
                            if (fxType == SkillDamageType.DMG || fxType == SkillDamageType.POISON || fxType==SkillDamageType.NO_SKILL) {
                                // Damage numbers count down with the diff strip's progress.
                                // Example: Previous 800 and Current 500 of 1000 give begin_diff
                                // 0.8 and per 0.5; at v 0.65 the fraction is 0.5, shown as 650.
                                CreateHPNumberDisplay((Previous != Current) ?
									Mathf.RoundToInt(Mathf.Lerp(Previous, Current, (begin_diff - v) / (begin_diff - per))) :
                                    Current);
                            }
						}).ToRoutine(),
                    Tween.Create(_flex.scaleX, per, duration_bar, fade_bar, Easing.linear)
						.OnUpdate(v => {
							_flex.scaleX = v;
							if (fxType == SkillDamageType.HEAL 
								|| fxType == SkillDamageType.KEEP_LIFE
								|| fxType == SkillDamageType.DRAIN
							) {
								// Heal numbers count up with the body's progress, v/per. Example:
								// Previous 300 and Current 600 of 1000 give per 0.6; at v 0.45
								// this shows Lerp(300, 600, 0.75) = 525.
								CreateHPNumberDisplay(v > 0 && per > 0 
									? Mathf.RoundToInt(Mathf.Lerp(Previous, Current, v / per)) 
									: 0);
							} else if (fxType == SkillDamageType.DMG || fxType == SkillDamageType.NO_SKILL) {
								// Spawns a hit particle at the body's right edge on each frame of
								// the body tween.
								CreateDMGFX();
							}
						}).ToRoutine(),
						!parent.name.Equals("playerUI") 
							? BossAction.BlinkByHPPer(Per) : PlayerAction.BlinkByHPPer(Per),
						!hasProtection
						? Routine2.Empty()
						: Routine2.Then( 0.7f,
							Routine2.Func( ()=> {
								ShowDMGNum(-dmg);
							})
						)
				);

				return twn;
			});

			return r;
		}

		private void CreateHPNumberDisplay(int cur) {
			CreateHPNumberDisplay(cur, Total);
		}

		private void CreateHPNumberDisplay(int cur, int total) {
			// Rebuilds the readout from scratch on every call, including every tween frame: it
			// clears the container, re-adds the shared slash and creates two new number displays.
			_numberContainer.removeAllChildren();
			_numberContainer.addChild(slash);

            NumberStyle curStyle = NumberStyle.WHITE84I;
            int curSize = 50;

            // Once max HP is raised the total uses the same 50-size style as the current value,
            // and the slash is scaled and lowered to match.
            var totalStyle = IsExpandTotal ? NumberStyle.NUM_50 : NumberStyle.WHITE84I;
            var totalSize = IsExpandTotal ? 50 : 36;

            var curHP = this._CreateHPNumberDisplay(cur, "cur", curStyle, curSize, 1);
            var totalHP = this._CreateHPNumberDisplay(total, "total", totalStyle, totalSize, 1);

			slash.scaleX = slash.scaleY = IsExpandTotal ? 1.36f : 1f;
			slash.y = IsExpandTotal ? 47 : 41; 

            // Places current, slash and total left to right; Layout then right-aligns the row.
            slash.x = curHP.x + curHP.width;

			curHP.y = -3f;
			totalHP.x = slash.x + slash.width;
			totalHP.y = IsExpandTotal ? -3 : 8;

            this.Layout();
        }

		private NumberDisplay _CreateHPNumberDisplay(int num, string nDispName, NumberStyle style, int size, float letterspace) {
            var nd = NumberDisplay.Create(LinkageSWF.BATTLE_HP_BAR,style, Align.LEFT, letterspace);
            nd.name = nDispName;
			nd.Size = size;
			nd.Num = num;
			_numberContainer.addChild(nd);
            return nd;
        }

        public Vector2 DamageDisplayDestination {
            get {
                //「_flex.width-20」はとりあえず今までの数値を継承してるだけです。
                var lp = new Vector2(_flex.width - 20, _flex.y);
                return asset.localToGlobal(lp);
            }
        }

        public Vector2 ProtectionDestination
        {
            get
            {
                //「_flex.width-20」はとりあえず今までの数値を継承してるだけです。
                var lp = new Vector2(_flex.width - 20, _flex.y);
                // With more than one pending damage number the point steps apart: if the fill end
                // is left of 200 it moves right 300 per extra number, otherwise left 150. Example:
                // 3 numbers at x 150 gives 150 + 600 = 750.
                var count = _progressDmgDisp.Count;
                if (count > 1)
                {
                    var dir = lp.x < 200 ? 1 : -1;
                    var pitch = dir == 1 ? 300 : 150;
                    lp.x += (count - 1) * pitch * dir;
                }
				return asset.localToGlobal(lp);
            }
        }

        //ダメージ計算中のダメージ表示
        public void RegisterProgressDmgDisp(DisplayObject dmgDisp)
        {
            // Duplicates are ignored so one display is never counted twice.
            if (_progressDmgDisp.Contains(dmgDisp))
            {
                return;
            }
            _progressDmgDisp.Add(dmgDisp);
        }
        
        //ダメージ計算中のダメージ表示
        public void RemoveProgressDmgDisp(DisplayObject dmgDisp)
        {
            if (_progressDmgDisp.Contains(dmgDisp))
            {
               _progressDmgDisp.Remove(dmgDisp);
            }
        }

        /// <summary>
        /// pValue is the share of damage that gets through. Example: 1000 at 0.3 gives finalDmg 300
        /// and 700 blocked, shown by ProtectionFX; at 1 the full 1000 is plain damage. It is
        /// clamped to 0..damage, so a negative pValue blocks everything. Heal types ignore pValue
        /// and leave finalDmg at 0.
        /// </summary>
        public IEnumerator Damaged(DisplayObject dmgDisp, int damage, float pValue, SkillDamageType type, int count = -1) {

            var routine = Routine2.Parallel();
            var finalDmg = 0;

            // The enum's default value returns an empty routine with no animation and no reaction.
            if (type == default(SkillDamageType)) {
                return routine;
            }

            switch (type) {
                case SkillDamageType.HEAL: // fall through
                case SkillDamageType.DRAIN: // fall through
                case SkillDamageType.KEEP_LIFE: // fall trough
                    // Negated so Current -= damage raises HP.
                    damage *= -1;
                   this.diff.gotoAndStop(HPBarColor.GREEN.ToString().ToLower());
                   routine.Add(Routine2.Parallel(
                       Routine2.Func(() => Current -= damage),
                       DamageFX(type, count, damage, false)));
                    break;
                default:
                    this.diff.gotoAndStop(HPBarColor.PINK.ToString().ToLower());
                    finalDmg = Mathf.Clamp(Mathf.RoundToInt(damage * pValue), 0, damage);
                    var protectionDmg = damage - finalDmg;
                    // With no blocked and no final damage, only the reaction below is queued.
                    if (protectionDmg > 0) {
                        routine.Add(ProtectionFX(dmgDisp, protectionDmg, type, count, finalDmg));
                    } else if (finalDmg > 0) {
                        routine.Add(Routine2.Parallel(
                            Routine2.Func(() => Current -= finalDmg),
                            DamageFX(type, count, finalDmg, false)));
                    }
                    break;
            }

            // The player or boss reaction runs alongside the bar routine.
            return Routine2.Parallel(routine, BossAnim(finalDmg, type));
        }

        /// <summary>
        /// Chooses the reaction side by the parent name; damage reactions get finalDmg as a
        /// fraction of Total, e.g. 300 of 1000 passes 0.3.
        /// </summary>
        private IEnumerator BossAnim(int finalDmg, SkillDamageType type){
            bool flg = parent.name.Equals("playerUI");
            switch (type) {
                case SkillDamageType.NO_SKILL: // fall through
                case SkillDamageType.DMG:
                    return flg
                        ? PlayerAction.DO_DMG_Action(finalDmg * 1f / this.Total)
                        : BossAction.DO_DMG_Action(finalDmg * 1f / this.Total);
                case SkillDamageType.HEAL: // fall through
                case SkillDamageType.DRAIN: // fall through
                case SkillDamageType.KEEP_LIFE: // fall through
                   return flg
                        ? PlayerAction.DoExec(BattleUIAction.EFFECT_RECOVERY)
                        : BossAction.DoExec(BattleUIAction.EFFECT_RECOVERY);
                default:
                    if (type == SkillDamageType.POISON) {
                        return flg
                            ? PlayerAction.DoExec(BattleUIAction.EFFECT_POISON)
                            : BossAction.DoExec(BattleUIAction.EFFECT_POISON);
                    }
                    return Routine2.Empty();
            }
        }

            /// <summary>
            /// Heal and drain run the bar and heal particles together; keep-life uses its own
            /// particle; poison plays its particle before the bar moves. Other types play a hit
            /// sound chosen by count (0, 1, above 1; the default -1 plays none) unless protected,
            /// because ProtectionFX plays its own sound.
            /// </summary>
            private IEnumerator DamageFX(SkillDamageType fxType, int count, int dmg, bool hasProtection) {
                if (fxType == SkillDamageType.HEAL || fxType == SkillDamageType.DRAIN) {
				    return Routine2.Parallel(
					    UpdateBar(fxType, dmg, hasProtection),
					    ShowHealFX()
				    );
                } else if (fxType == SkillDamageType.KEEP_LIFE) { 
				    return Routine2.Parallel(
					    UpdateBar(fxType, dmg, hasProtection),
					    ShowKeepLifeFX()
				    );
                } else if (fxType == SkillDamageType.POISON) {
                    return Routine2.Serial(
                        ShowPoisonFX(),
                        UpdateBar(fxType, dmg, hasProtection)
                    );
                }
                return Routine2.Parallel(
					!hasProtection ? Routine2.Func(() => {
						if (count == 0) {
							AudioManager.PlayAudioEvent("sfx_btl007");
						} else if (count == 1) {
							AudioManager.PlayAudioEvent("sfx_btl008");
						} else if (count > 1) {
							AudioManager.PlayAudioEvent("sfx_btl009");
						}
					}) : Routine2.Empty(),
					UpdateBar(fxType, dmg, hasProtection)
				);
        }

        private void ShowActualDmg(DisplayObject dmgDisp, int dmg){
            // Uses the given damage display's position when there is one, otherwise the stacked
            // protection point.
            var position = dmgDisp != null? 
                new Vector2(dmgDisp.x, dmgDisp.y) 
                : ProtectionDestination;
            ActualDNGDisplay.Create( position,this, dmg, Type);
        }

		/// <summary>
		/// Shows the blocked amount as a number that starts at the damage display or protection
		/// point, hidden until its tween begins, then flies toward the screen centre while
		/// shrinking, fading, turning and slowing. Meanwhile the shield pulses and the remaining
		/// damage goes through DamageFX as protected, which delays the red total.
		/// </summary>
		private IEnumerator ProtectionFX(DisplayObject dmgDisp, int diffVal, SkillDamageType type, int count, int finalDmg) {

			var diffDisp = NumberDisplay.Create(LinkageSWF.BATTLE_HP_BAR,
				type != SkillDamageType.NO_SKILL ? NumberStyle.RED60SW : NumberStyle.RED60S, Align.CENTER, 0.8f);
			diffDisp.Size = 80;
			diffDisp.Num = diffVal;

            var position = dmgDisp != null? 
                new Vector2(dmgDisp.x, dmgDisp.y) 
                : ProtectionDestination;
			diffDisp.x = position.x;
			diffDisp.y = position.y;
			diffDisp.visible = false;

            diffDisp.AddToDisplayList(true, Layer.OVERLAY);

			var sw = Screen.width / 2f;
			var sh = Screen.height / 2f;
			// Angle from the start point toward the screen centre; the number first jumps 20 units
			// that way.
			var ang = Mathf.Atan2(sh - position.y, sw - position.x);

			var dx = Mathf.Cos(ang);
			var dy = Mathf.Sin(ang);
			var speed = UnityEngine.Random.Range(20f, 25f) * UniSWFUtils.fluidScale;
			var rot = protextionFxCount++%2==0? 0.8f : -0.8f;
            return Routine2.Parallel(
            	Routine2.Func(() =>  {
                    ShowActualDmg(dmgDisp, finalDmg);
                    // The red total is hidden while the blocked amount flies, and the actual
                    // damage is shown beside it.
                    totalDmgDisp_red.visible=false;
	            	AudioManager.PlayAudioEvent("sfx_btl013");
	            }),

				Tween.Create(1, 0, 1.8f, 0, Easing.easeInOutExpo)
					.OnStart(() => {
						diffDisp.x += dx*20;
						diffDisp.y += dy*20;
						diffDisp.visible = true;
					})
					.OnUpdate(v => {
						diffDisp.scaleX = diffDisp.scaleY = UniSWFUtils.fluidScale * Mathf.Lerp(0.9f, 1f, v);
						// v runs from 1 to 0, so the number fades out with an ease-in curve.
						diffDisp.alpha = EaseType.easeInQuad(0, 1, v);
						diffDisp.x += dx * speed;
						diffDisp.y += dy * speed;
						diffDisp.rotation += v * rot;
						// Speed decays by 12% per update, e.g. 20, 17.6, 15.5, so the number
						// drifts to a stop.
						speed *= 0.88f;
					})
					.OnComplete(diffDisp.Destroy)
					.ToRoutine(),
				Tween.Create(1, 0, 0.4f, 0, Easing.easeOutQuad)
					.OnStart(() => {
						// The shield jumps to double height and settles back to 1 over 0.4 s.
						protection.scaleY = 2;
					})
					.OnUpdate(v => {
						protection.scaleY = 1 + v;
					}).ToRoutine(),
                   Routine2.Parallel( Routine2.Func(() => Current -= finalDmg),
				    DamageFX(type, count, finalDmg, true))
			);
		}

		private void CreateDMGFX() {
            // Global point at the right end of the fill, where the hit particle spawns.
            var gp = this._flex.parent.localToGlobal(new Vector2(this._flex.x + this._flex.width, this._flex.y));
            ParticleManager.Instance.CreateBasicParticle2D(BattleBasicParticle.DMG, gp, 1);
		}

		private IEnumerator ShowHealFX() {
			// Waits a frame at a time until the asset bundle loads, then attaches the heal
			// particle to the bar.
			var assetBundle = AssetBundleUtils.LoadBattleParticle("Heal", true);
			while (assetBundle.keepWaiting) yield return null;
			var particle = UnityUtils.CreateParticle(assetBundle.GetAsset<GameObject>(), 16, 1f);
			OverlayParticlesCamera.AddGameObject(particle, _flex);
			AudioManager.PlayAudioEvent("sfx_btl012");
		}

		private IEnumerator ShowKeepLifeFX() {
			var assetBundle = AssetBundleUtils.LoadBattleParticle("KeepLife", true);
			while (assetBundle.keepWaiting) yield return null;
			var particle = UnityUtils.CreateParticle(assetBundle.GetAsset<GameObject>(), 16, 1f);
			// Keep-life particles are placed 50 units in from the bar's left, at its height.
			OverlayParticlesCamera.AddGameObject(particle, _flex.parent.localToGlobal(new Vector2(50, _flex.y)));
			AudioManager.PlayAudioEvent("sfx_btl012");
		}

		private IEnumerator ShowPoisonFX() {
			var assetBundle = AssetBundleUtils.LoadBattleParticle("Poison", true);
			while (assetBundle.keepWaiting) yield return null;
			// Poison particles appear at the horizontal screen centre, level with the bar.
			var particle = UnityUtils.CreateParticle(assetBundle.GetAsset<GameObject>(), 16, 3f);
			var point = _flex.parent.localToGlobal(new Vector2(_flex.x, _flex.y));
			OverlayParticlesCamera.AddGameObject(particle, new Vector2(UnityEngine.Screen.width/2, point.y));
			AudioManager.PlayAudioEvent("sfx_btl018");
		}

		/// <summary>
		/// Lowers Current at once and starts the bar update as a separate coroutine, so the bar
		/// moves while the particle loads; the positive amount reaches the red total through
		/// UpdateBar.
		/// </summary>
		public IEnumerator ShowDrainFX(int drain) {
            Current -= drain;
            UnityUtils.StartCoroutine(UpdateBar(SkillDamageType.DRAIN, drain, false));
			var assetBundle = AssetBundleUtils.LoadBattleParticle("Drain", true);
			while (assetBundle.keepWaiting) yield return null;
			var particle = UnityUtils.CreateParticle(assetBundle.GetAsset<GameObject>(), 16, 3f);
			var point = _flex.parent.localToGlobal(new Vector2(_flex.x, _flex.y));
			OverlayParticlesCamera.AddGameObject(particle, new Vector2(UnityEngine.Screen.width/2, point.y));
			UnityUtils.StartCoroutine(ShowHpBarFxLabel("DR"));
			AudioManager.PlayAudioEvent("sfx_btl029");
		}

		/// <summary>
		/// Same flow as drain with the sacrifice particle, which is destroyed after 3 seconds.
		/// </summary>
		public IEnumerator ShowSacrificeFX(int sacrifice) {
			Current -= sacrifice;
			UnityUtils.StartCoroutine(UpdateBar(SkillDamageType.DRAIN, sacrifice, false));
			var assetBundle = AssetBundleUtils.LoadBattleParticle("Sacrifice", true);
			while (assetBundle.keepWaiting) yield return null;
			var particle = UnityUtils.CreateParticle(assetBundle.GetAsset<GameObject>(), 16, 0f);
			OverlayParticlesCamera.AddGameObject(particle, _flex);
			UnityEngine.Object.Destroy(particle,3);
			UnityUtils.StartCoroutine(ShowHpBarFxLabel("SAC"));
			AudioManager.PlayAudioEvent("sfx_btl042");
		}

		/// <summary>
		/// This is not an iterator, so the label is created and placed as soon as it is called; the
		/// returned routine only waits 0.3 s and then plays it. The player's label sits 170 above
		/// the bar's line and the boss's 170 below.
		/// </summary>
		private IEnumerator ShowHpBarFxLabel(string label) {
			var x = Type == PlayerType.PLAYER ? -170 : 170;
			var skillName = SkillEffectName.Create(label);
			skillName.scaleY = skillName.scaleX = skillName.scaleY * 0.8f;
			skillName.AddToDisplayList(true, Layer.OVERLAY);
			var lp = _flex.parent.localToGlobal(new Vector2(0, _flex.y + x));
			skillName.x = UnityEngine.Screen.width / 2;
			skillName.y = lp.y;
			return Routine2.Serial(
				Routine2.Wait(0.3f),
				skillName.PlayOneShoot(0.3f)
			);
		}

		#region Protection
		/// <summary>
		/// Clears the one-shot flags and the counter, drops kept skills whose IsDead is true,
		/// rebuilds the kept flags, then re-evaluates the shield, which hides if no flags remain.
		/// </summary>
		public IEnumerator RemoveProtection() {
			currentType = ProtectionType.UNKNOWN;
			counter.visible = false;
            if (keepProtectionSkills != null) {
                keepProtectionSkills = keepProtectionSkills.Except(keepProtectionSkills.Where(skill => skill.IsDead)).ToList();
                RefreshKeepProtectionType();
			}
			return ShowProtection(ProtectionType.UNKNOWN, false);
		}

		public IEnumerator AddProtection(ProtectionType type, bool isCounter) {
			return ShowProtection(type, isCounter);
		}

		private IEnumerator ShowProtection(ProtectionType type, bool isCounter) { // isCounterはカウンター演出があるかどうか
			// Flags accumulate until RemoveProtection; the union with the kept flags is matched
			// exactly against ATK, SKILL and BOTH, and any other combination hides the shield.
			currentType |= type;
			// Fades in from alpha 0 only when the shield was hidden.
			if ((currentType|keepProtectionType) != ProtectionType.UNKNOWN && !protection.visible) {
				protection.alpha = 0;
				protection.visible = true;
				protection_light.visible = true;
			}
			// Once shown, the counter stays on through later calls until something hides it.
			var counterVisible = isCounter || counter.visible;
			return Tween.Create(0,1, 0.4f, 0, Easing.easeInOutExpo)
				.OnStart(()=> {
					var idx = 0;
					switch (currentType | keepProtectionType) {
						case ProtectionType.ATK:
							idx = 1;
							break;
						case ProtectionType.SKILL:
							idx = 2;
							break;
						case ProtectionType.BOTH:
							idx = 3;
							break;
						default:
							break;
					}
					if (idx > 0) {
						ChangeProtectionEffect(idx, counterVisible);
					} else {
						HideProtectionEffect();
					}
				})
				.OnUpdate((v) => {
					// Alpha only rises, so an already visible shield does not dim when the tween
					// restarts.
					if (protection.alpha < v) {
						protection.alpha = v;
					}
				})
				.ToRoutine();
		}

		/// <summary>
		/// A skill already kept returns an empty routine and changes nothing.
		/// </summary>
		public IEnumerator AddKeepProtection(ISkill skill) {
			if (keepProtectionSkills == null) keepProtectionSkills = new List<ISkill>();
			if (!keepProtectionSkills.Contains(skill)) {
				keepProtectionSkills.Add(skill);
				RefreshKeepProtectionType();
				return ShowProtection(ProtectionType.UNKNOWN, false);
			}
			return Routine2.Empty();
		}

		public IEnumerator RemoveKeepProtection(ISkill skill) {
			if (keepProtectionSkills != null && keepProtectionSkills.Contains(skill)) {
				keepProtectionSkills.Remove(skill);
				RefreshKeepProtectionType();
				return ShowProtection(ProtectionType.UNKNOWN, false);
			}
			return Routine2.Empty();
		}

		/// <summary>
		/// Each skill maps to one flag in order of precedence: total-damage calculation means BOTH,
		/// then skill damage, then physical damage. The results are combined across all skills.
		/// </summary>
		private void RefreshKeepProtectionType() {
			keepProtectionType = ProtectionType.UNKNOWN;
			if (keepProtectionSkills != null) {
				keepProtectionSkills.ForEach(skill => {
					ProtectionType curType;
					if (skill.GetSkillCalcMethod<ByTotalDamaged>() != null) {
						curType = ProtectionType.BOTH;
					} else if (skill.GetSkillCalcMethod<BySkillDamaged>() != null) {
						curType = ProtectionType.SKILL;
					} else if (skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null) {
						curType = ProtectionType.ATK;
					} else {
						curType = ProtectionType.UNKNOWN;
					}
					keepProtectionType |= curType;
				});
			}
		}

		private void ChangeProtectionEffect(int frm, bool counterVisible) {
			// Effects restart only when the frame changes or the light has stopped, so repeated
			// calls don't restart a running loop.
			if (protection.currentFrame != frm 
				|| !protection_light.isPlaying) {
				protection.gotoAndStop(frm);
				var effect = protection.getChildByName<MovieClip>("effect");
				effect.gotoAndPlay(1);
				protection_light.gotoAndPlay(1);
			}
			counter.visible = counterVisible;
			if (counter.visible && !counter.isPlaying) {
				counter.gotoAndPlay(1);
			}
		}

		private void HideProtectionEffect() {
			var effect = protection.getChildByName<MovieClip>("effect");
			effect.stop();
			protection.visible = false;
			protection_light.stop();
			protection_light.visible = false;
			counter.stop();
			counter.visible = false;
		}
		#endregion

        #region HPバー真横の累計表示

        /// <summary>
        /// Positive values add to the green total and negative ones to the red, each tagged with
        /// the current turn; zero is ignored. UpdateBar passes -dmg, so damage goes to red and
        /// negated heals go to green.
        /// </summary>
        public void ShowDMGNum(int dmg) {
            var p = Mathf.Abs(dmg);
            if (dmg > 0) {
                totalDmgDisp_green.AddValue(p, _gameMaster.TurnCount);
            } else if (dmg < 0) {
                totalDmgDisp_red.AddValue(p, _gameMaster.TurnCount);
            }
        }
        #endregion
    }


}
