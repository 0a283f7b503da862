/*
 * Shows a unit's back-stage status panel (tribe-coloured frame, level, attack, buff and debuff
 * multipliers and up to two skill icons), built from the "status" clip of the common skill-icon
 * SWF. BackStageStatusDisplay holds the numeric state: base attack, shown attack, current buff and
 * debuff multipliers, and the targets last requested. It pushes every change into
 * BackStageStatusDisplayContent, which owns the bitmap-font numbers and picks which bonus slots
 * are visible. The expected order is Initialize, Show to fade in, SetATKBonus routines to animate
 * bonus changes, then Hide, which fades out and calls Reset. At the end of each bonus animation
 * the attack is recomputed as base attack times buff times debuff.
 */
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Views
{
    public class BackStageStatusDisplay : DisplayObjectContainer
    {
        /// <summary>
        /// Container clip inside "skill_primary"; skill icons are added here, it is the clip that
        /// blinks, and its parent is shown or hidden as one slot.
        /// </summary>
        private readonly MovieClip primary;
        private readonly MovieClip secondary;
        /// <summary>
        /// Holds the level, attack and bonus numbers; each setter below also makes it visible.
        /// </summary>
        private BackStageStatusDisplayContent label;
        public string UqID { get; private set; }

        private int Lv
        {
            set
            {
                label.visible = true;
                label.Lv = value;
            }
        }

        private int _atk;
        /// <summary>
        /// _atk keeps the attack currently shown, which SetATKBonus reads as the start of its
        /// tween.
        /// </summary>
        private int Atk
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
        /// SetBonus keeps buff at 1 or more and debuff at 0 or more; both at 1 mean the attack is
        /// unmodified.
        /// </summary>
        private float _buffBonus = 1;
        private float _debuffBonus = 1;
        /// <summary>
        /// Targets are the values last requested by Initialize or SetATKBonus; they change at once,
        /// while the current values only follow as the tween runs.
        /// </summary>
        private float _targetBuffBonus = 0;
        private float _targetDebuffBonus = 0;

        /// <summary>
        /// Combined multiplier, e.g. buff 1.5 and debuff 0.8 give 1.2.
        /// </summary>
        private float Bonus
        {
            get
            {
                return _buffBonus * _debuffBonus;
            }
        }

        private Tribe Tribe
        {
            set
            {
                label.visible = true;
                label.Tribe = value;
            }
        }

        /// <summary>
        /// Stage coordinates of the attack number, taken from the label.
        /// </summary>
        public Vector2 GlobalPosition
        {
            get
            {
                return label.GlobalPosition;
            }
        }

        /// <summary>
        /// The panel starts invisible at alpha 0 with both icon slots empty; Show makes it appear.
        /// </summary>
        public BackStageStatusDisplay()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "status");
            asset.name = "asset";
            addChild(asset);
            alpha = 0;
            visible = false;

            primary = asset
                     .getChildByName<MovieClip>("skill_primary")
                     .getChildByName<MovieClip>("container");
            secondary = asset
                     .getChildByName<MovieClip>("skill_secondary")
                     .getChildByName<MovieClip>("container");

            ResetSkillIcon();

            // The label takes over the "label" child clip and its offset, then is added on top of
            // the asset.
            label = new BackStageStatusDisplayContent(asset.getChildByName<MovieClip>("label"));
            label.visible = false;
            addChild(label);
        }

        /// <summary>
        /// ステータスウインドウを初期化
        /// </summary>
        public void Initialize(string uqid, Tribe tribe, int lv, int atk, float buffBonus, float debuffBonus)
        {
            UqID = uqid;
            Tribe = tribe;
            Lv = lv;
            Atk = atk;
            // BaseATK is the unmodified attack used by every later recomputation; the passed atk
            // is shown as is, without applying the bonuses.
            BaseATK = atk;
            SetBonus(buffBonus, ExpressionType.BONUS);
            SetBonus(debuffBonus, ExpressionType.PENALTY);

            // Targets start at the initial bonuses, so IsATKBonusChanged reports a later return
            // to 1 as a change.
            _targetBuffBonus = buffBonus;
            _targetDebuffBonus = debuffBonus;

            // Initialize leaves the panel hidden; Show must follow.
            visible = false;
            alpha = 0;
        }

        /// <summary>
        /// Called when Hide finishes; setting both bonuses to 1 hides every bonus slot. Targets and
        /// BaseATK stay as they are until the next Initialize.
        /// </summary>
        internal void Reset()
        {
            visible = false;
            SetBonus(1, ExpressionType.BONUS);
            SetBonus(1, ExpressionType.PENALTY);
            StopBlinkSkillIcon();
            ResetSkillIcon();
            if (label != null)
            {
                label.Reset();
            }
        }

        /// <summary>
        /// Hides both icon slots and removes every icon added by SetSkillIcon.
        /// </summary>
        internal void ResetSkillIcon()
        {
            primary.parent.visible = false;
            secondary.parent.visible = false;

            primary.removeAllChildren();
            secondary.removeAllChildren();
        }

        /// <summary>
        /// Adds an icon to the chosen slot without removing earlier ones, so repeated calls stack
        /// icons in the same container.
        /// </summary>
        public void SetSkillIcon(string skillID, int lv, bool isPrimary)
        {
            var container = isPrimary ? primary : secondary;
            container.parent.visible = true;

            var skill = SkillDisplayFactory.CreateSkillIconAndLv(skillID, lv, 9999, 38, 45, false);
            // Centred on the container's origin using the size before the 1.2 scale is applied.
            skill.x = -skill.width / 2;
            skill.y = -skill.height / 2;
            skill.scaleY = skill.scaleX = 1.2f;

            container.addChild(skill);
        }

        /// <summary>
        /// The callback maps each blink value v to the scale and to an alpha of 2v clamped to 0..1,
        /// so any v of 0.5 or more keeps the icon fully opaque.
        /// </summary>
        internal void StartBlinkBSSkillIcon()
        {
            if(primary == null)
            {
                return;
            }
            Blink.StartBlink(primary,
                        1.0f,
                        0.9f,
                        1.4f,
                        delegate (DisplayObject disp, float v)
                        {
                            disp.scaleY = disp.scaleX = v;
                            disp.alpha = Mathf.Clamp01(v*2);
                        },
                        BlinkType.SOFT,
                        0f);
        }

        /// <summary>
        /// Restores the primary icon's scale to 1 after the blink; alpha is not set here.
        /// </summary>
        public void StopBlinkSkillIcon()
        {
            if(primary == null)
            {
                return;
            }
            Blink.StopBlink(primary);
            primary.scaleY = primary.scaleX = 1.0f;
        }

        /// <summary>
        /// Only the stored values are clamped; the label receives the raw value, so SetBonus(0.5,
        /// BONUS) stores 1 but passes 0.5 to the label.
        /// </summary>
        public void SetBonus(float value, ExpressionType type)
        {
            if (type == ExpressionType.BONUS)
            {
                _buffBonus = Mathf.Max(1, value);
            }

            if (type == ExpressionType.PENALTY)
            {
                _debuffBonus = Mathf.Max(0, value);
            }

            label.SetBonus(value, type);
        }

        /// <summary>
        /// Fades alpha from 1 to 0 over 0.7 seconds, starting from 1 whatever the current alpha,
        /// then runs Reset.
        /// </summary>
        public void Hide()
        {
            Tween
                .Create(1, 0, 0.7f, 0, Easing.easeInOutExpo)
                .OnUpdate(v => alpha = v)
                .OnComplete(Reset)
                .Play()
                ;
        }

        /// <summary>
        /// Returns a routine for the caller to run; with animation visibility is set when the tween
        /// starts and alpha rises 0 to 1 over 0.7 seconds, otherwise it appears at once.
        /// </summary>
        public IEnumerator Show(bool reqAnim)
        {
            // The bump in SetATKBonus moves between this y and 40 pixels above it, so Show must
            // run before SetATKBonus.
            initialY = y;
            return reqAnim ?
                Tween
                    .Create(0, 1, 0.7f, 0, Easing.easeOutExpo)
                    .OnStart(() =>
                    {
                        alpha = 0;
                        visible = true;
                        if (label != null)
                        {
                            label.Show();
                        }
                    })
                    .OnUpdate(v => alpha = v)
                    .ToRoutine()
                : Routine2.Func(() =>
                {
                    visible = true;
                    alpha = 1;
                    if (label != null)
                    {
                        label.Show();
                    }
                });
        }

        float initialY;

        int BaseATK = 0;

        /// <summary>
        /// Compares with the target, not the current value, so a change already being animated is
        /// not reported again.
        /// </summary>
        public bool IsATKBonusChanged(float bonus, ExpressionType type)
        {
            var target = (type == ExpressionType.BONUS) ? _targetBuffBonus : _targetDebuffBonus;
            return !ReversidUtils.IsEqualsFloat2(target, bonus);
        }

        /// <summary>
        /// Stores the target immediately; everything else is built lazily when the routine runs, so
        /// start values are read at that moment rather than at the call.
        /// </summary>
        internal IEnumerator SetATKBonus(float bonus, float delay, ExpressionType type)
        {

            if (type == ExpressionType.BONUS)
            {
                _targetBuffBonus = bonus;
            }
            else
            {
                _targetDebuffBonus = bonus;
            }

            return Routine2.Lazy(() =>
            {
                float startBonus;
                float targetBonus;

                //addする、max制限をかける、表示処理用に分ける
                if (type == ExpressionType.BONUS)
                {
                    bonus = Mathf.Max(1, bonus);

                    // Current multiplier rounded to two decimals through the "F" format, so the
                    // tween starts from the value the label shows.
                    startBonus = float.Parse(_buffBonus.ToString("F"));
                    // Combines the new side with the other side's current value; e.g. BaseATK 100,
                    // debuff 0.8 and new buff 1.5 give 1.2 and a target attack of 120.
                    targetBonus = bonus * _debuffBonus;
                }
                else
                {
                    bonus = Mathf.Max(0, bonus);
                    startBonus = float.Parse(_debuffBonus.ToString("F"));
                    targetBonus = bonus * _buffBonus;
                }

                float startATK = _atk;

                int targetATK = Mathf.RoundToInt(BaseATK * targetBonus);

                // After the delay, runs in parallel: a 40-pixel upward bump for buffs only, the
                // bonus tween and the attack tween, both 0.8 seconds.
                return Routine2.Then(
                        delay,
                        Routine2.Parallel(
                            // buffのときだけ揺れる
                            (type == ExpressionType.BONUS) ? Routine2.Parallel(
                                // ボーナスが発動した時に、
                                Routine2.Serial(
                                // 40px 上げて
                                Tween
                                  .Create(initialY, initialY - 40, 0.1f, 0, Easing.easeOutQuad)
                                  .OnUpdate(v => y = v)
                                  .ToRoutine(),
                                //元に戻す
                                Tween
                                  .Create(initialY - 40, initialY, 0.25f, 0, Easing.easeInQuad)
                                  .OnUpdate(v => y = v)
                                  .ToRoutine()
                              )).EndTime(0.3f) : Routine2.Empty(),
                            Tween
                                .Create(startBonus, bonus, 0.8f, 0, Easing.easeInOutExpo)
                                .OnUpdate(v => SetBonus(v, type))
                                .ToRoutine(),
                            Tween
                                .Create(startATK, targetATK, 0.8f, 0, Easing.easeInOutExpo)
                                .OnUpdate(v => Atk = Mathf.RoundToInt(v))
                                .OnComplete(() =>
                                {
                                    // Sets the exact final bonus and recomputes attack from the
                                    // current combined multiplier, which picks up any change to
                                    // the other side made while this tween ran.
                                    SetBonus(bonus, type);
                                    Atk = Mathf.RoundToInt(BaseATK * Bonus);
                                })
                                .ToRoutine()
                        )
                    );
            });
        }

        /// <summary>
        /// "skill" returns the primary container; any other string returns the secondary one.
        /// </summary>
        public DisplayObjectContainer GetIconContainer(string iconType)
        {
            if (iconType == "skill")
            {
                return primary;
            }
            else
            {
                return secondary;
            }
        }
    }

    /// <summary>
    /// Keeps its own copies of buff and debuff, unclamped, only to decide which bonus slots to
    /// show.
    /// </summary>
    public class BackStageStatusDisplayContent : DisplayObjectContainer
    {
        private MovieClip atk;

        //バフ
        private readonly MovieClip bonusDispRight;
        //デバフ
        private readonly MovieClip bonusDispLeft;

        /// <summary>
        /// Frame clip whose frame is chosen by tribe.
        /// </summary>
        private MovieClip rect;
        private MovieClip Level;
        /// <summary>
        /// Shown instead of a level number when the level is 0.
        /// </summary>
        private MovieClip label_max;

        //attack表示
        private BitmapFontDisplay nDisp_atk;
        //level表示
        private BitmapFontDisplay nDisp_lv;

        private float _buffBonus = 1;
        private float _debuffBonus = 1;

        //バフ/デバフ表示
        private BitmapFontDisplay nDisp_bonus_right;
        /// <summary>
        /// The right slot shows either the buff or the debuff number; the left slot shows the buff
        /// only when both apply.
        /// </summary>
        private BitmapFontDisplay nDisp_penalty_right;
        private BitmapFontDisplay nDisp_bonus_left;


        internal BackStageStatusDisplayContent(MovieClip asset) {
            // Moves the asset's offset onto this container so children are positioned relative to
            // it.
            x = asset.x;
            y = asset.y;
            asset.x = 0;
            asset.y = 0;
            addChild(asset);
            Level = asset.getChildByName<MovieClip>("lv");
            atk = asset.getChildByName<MovieClip>("atk");

            //バフ
            bonusDispRight = asset.getChildByName<MovieClip>("bonus");
            bonusDispRight.visible = false;
            //デバフ
            bonusDispLeft = asset.getChildByName<MovieClip>("bonus_left");
            bonusDispLeft.visible = false;
            // Three number displays over two slot clips, two of them sharing the right slot.
            nDisp_bonus_right = CreateBonusDisp(bonusDispRight, ExpressionType.BONUS);
            nDisp_penalty_right = CreateBonusDisp(bonusDispRight, ExpressionType.PENALTY);
            nDisp_bonus_left = CreateBonusDisp(bonusDispLeft, ExpressionType.BONUS);
            nDisp_bonus_left.visible = nDisp_penalty_right.visible = nDisp_bonus_right.visible = false;

            rect = asset.getChildByName<MovieClip>("base");
            rect.gotoAndStop(Tribe.GOD);
        }

        /// <summary>
        /// 中央ゲージから影響を受けたことを示すエフェクトの再生元の座標
        /// </summary>
        public Vector2 GlobalPosition
        {
            get { return atk.parent.localToGlobal(new Vector2(atk.x, atk.y)); }
        }

        /// <summary>
        /// Each set removes the previous number or max clip before adding a new one, so only one is
        /// present at a time.
        /// </summary>
        internal int Lv
        {
            set
            {
                if (nDisp_lv != null)
                {
                    nDisp_lv.RemoveFromDisplayList();
                }
                nDisp_lv = null;
                if (label_max != null)
                {
                    label_max.RemoveFromDisplayList();
                    label_max = null;
                }

                // A level of 0 shows the "label_max" clip inside the level clip instead of a
                // number.
                if (value == 0)
                {
                    label_max = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "label_max");
                    Level.addChild(label_max);
                }
                else
                {
                    nDisp_lv = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, NumberStyle.WHITE84B, Align.CENTER, 1f);
                    nDisp_lv.Size = 44;
                    nDisp_lv.Num = value;
                    nDisp_lv.x = Level.x;
                    nDisp_lv.y = Level.y - 6;
                    addChild(nDisp_lv);
                }
            }
        }

        /// <summary>
        /// The tribe's integer value is used as the frame for the frame clip and both label clips.
        /// </summary>
        internal Tribe Tribe
        {
            set
            {
                var label = (int)value;
                rect.gotoAndStop(label);
                Level.getChildByName<MovieClip>("label").gotoAndStop(label);
                atk.getChildByName<MovieClip>("label").gotoAndStop(label);
            }
        }

        /// <summary>
        /// Destroys and recreates the number on every set, which the attack tween does on every
        /// update.
        /// </summary>
        internal int Atk
        {
            set
            {
                if (nDisp_atk != null)
                {
                    nDisp_atk.Destroy();
                }
                nDisp_atk = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, NumberStyle.WHITE84B, Align.CENTER, 1f);
                nDisp_atk.Size = 44;
                nDisp_atk.Num = value;
                nDisp_atk.x = atk.x + 2;
                nDisp_atk.y = atk.y - 6;
                addChild(nDisp_atk);
            }
        }

        /// <summary>
        /// Chooses a layout from both stored values; e.g. buff 1.5 and debuff 0.8 show x1.50 on the
        /// left and x0.80 on the right.
        /// </summary>
        public void SetBonus(float value, ExpressionType type)
        {
            if (type == ExpressionType.BONUS)
            {
                _buffBonus = value;
            }

            if(type == ExpressionType.PENALTY)
            {
                _debuffBonus = value;
            }

            //バフ、デバフ両方かかっている場合
            if (_buffBonus > 1 && _debuffBonus < 1)
            {
                nDisp_bonus_right.visible = false;
                BonusViewSetting(bonusDispLeft, nDisp_bonus_left, _buffBonus);
                BonusViewSetting(bonusDispRight, nDisp_penalty_right, _debuffBonus);
            }
            //バフのみかかっている場合
            else if (_buffBonus > 1)
            {
                bonusDispLeft.visible = false;
                nDisp_penalty_right.visible = false;
                nDisp_bonus_left.visible = false;
                BonusViewSetting(bonusDispRight, nDisp_bonus_right, _buffBonus);
            }
            //デバフのみの場合
            else if (_debuffBonus < 1)
            {
                bonusDispLeft.visible = false;
                nDisp_bonus_right.visible = false;
                nDisp_bonus_left.visible = false;
                BonusViewSetting(bonusDispRight, nDisp_penalty_right, _debuffBonus);
            }
            else
            {
                // Neither side modifies the attack, so both slots and all three numbers are
                // hidden.
                bonusDispRight.visible = false;
                bonusDispLeft.visible = false;
                nDisp_bonus_right.visible = false;
                nDisp_penalty_right.visible = false;
                nDisp_bonus_left.visible = false;
            }
        }

        /// <summary>
        /// Hides the arrow and number first and returns for exactly 1, leaving them hidden.
        /// </summary>
        private void BonusViewSetting(MovieClip bonus, BitmapFontDisplay numberDisp, float value)
        {
            MovieClip arrow = bonus.getChildByName<MovieClip>("arrow");
            arrow.visible = false;
            numberDisp.visible = false;
            if (value == 1)
            {
                return;
            }
            var str = value.ToString("F");
            // A value near but not equal to 1 would print as "1.00"; e.g. 1.003 shows x1.01 and
            // 0.998 shows x0.99, so a change stays visible.
            if (str == "1.00")
            {
                str = value > 1 ? "1.01" : "0.99";
            }
            numberDisp.String = "x" + str;
            bonus.visible = true;
            arrow.visible = true;
            numberDisp.visible = true;
            // Places the arrow to the right of the centred number, half of both widths plus 5
            // pixels; frame 1 is used above 1, frame 2 otherwise.
            arrow.x = (numberDisp.width + arrow.width) / 2 + 5;
            arrow.gotoAndStop(value > 1 ? 1 : 2);
        }

        private BitmapFontDisplay CreateBonusDisp(MovieClip bonus, ExpressionType type)
        {
            MovieClip arrow = bonus.getChildByName<MovieClip>("arrow");
            // Red font for BONUS, blue for PENALTY; the placeholder "x0.00" gives the number a
            // width for the first arrow position.
            BitmapFontDisplay nDisp = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, type == ExpressionType.BONUS ? NumberStyle.RED84B : NumberStyle.BLUE84B, Align.CENTER, 0.9f);
            string num = "0.00";
            nDisp.String = "x" + num;
            nDisp.x = bonus.x;
            nDisp.y = bonus.y;
            addChild(nDisp);
            bonus.visible = arrow.visible = nDisp.visible = false;
            arrow.x = (nDisp.width + arrow.width) / 2 + 5;

            return nDisp;
        }

        internal void Show()
        {
            // The label stays hidden until the attack number and the level (its number, or the
            // max-level clip) exist. After Reset, Show does nothing until they are set again.
            if(nDisp_atk == null)
            {
                return;
            }
            if(nDisp_lv == null && label_max == null)
            {
                return;
            }
            visible = true;
        }

        /// <summary>
        /// Destroys the attack and level numbers so Show stays hidden until Atk and Lv are set
        /// again; bonus slots are cleared separately through SetBonus by the outer Reset.
        /// </summary>
        internal void Reset()
        {
            visible = false;
            if (nDisp_atk != null)
            {
                nDisp_atk.Destroy();
            }
            nDisp_atk = null;

            if (nDisp_lv != null)
            {
                nDisp_lv.Destroy();
            }
            nDisp_lv = null;
        }

    }
}
