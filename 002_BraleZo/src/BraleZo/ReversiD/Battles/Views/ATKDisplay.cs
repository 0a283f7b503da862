/*
 * Attack-value display for battle, built on DamageDisplay, that shows the number near the top
 * centre of the screen. It uses the aura number style for EXPAND_HP and the plain ATK style
 * otherwise. An instance is set up by the constructor or reset through Initialize, and it can get
 * a leading icon label. ShowSkillEffectText chooses by skill type among a label path, a plain
 * fade-in and a floating effect name. The display goes back to the ATK display pool when it
 * reaches the HP bar or is destroyed.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
    public class ATKDisplay : DamageDisplay
    {
        public ATKDisplay(float value_primary, SkillType skillType, HpBar dest, bool reqHpSync, Rect? range = null)
            : base(null, skillType == SkillType.EXPAND_HP ? NumberStyle.ATK_AURA : NumberStyle.ATK, skillType, value_primary, dest, SkillDamageType.NO_SKILL, reqHpSync, range) {
            Type = SkillDamageType.NO_SKILL;
            // The position is fixed at half the screen width and a fifth of its height; on a
            // 1920x1080 screen that is (960, 216).
            x = Screen.width * 0.5f;
            y = Screen.height * 0.2f;
            Location = new Vector2(x, y);
        }

        /// <summary>
        /// Leaves everything unset; Initialize supplies the values afterwards.
        /// </summary>
        public ATKDisplay() { }

        protected override int PrimaryDispSize { get { return 100; } }

        /// <summary>
        /// Same setup as the constructor, applied to an existing instance.
        /// </summary>
        public void Initialize(SkillType skillType, float value, HpBar dest, bool reqHpSync, Rect? range) {
            Initialize(null, skillType == SkillType.EXPAND_HP ? NumberStyle.ATK_AURA : NumberStyle.ATK, skillType, value, dest, SkillDamageType.NO_SKILL, reqHpSync, range);
            x = Screen.width * 0.5f;
            y = Screen.height * 0.2f;
            Location = new Vector2(x, y);
        }

        //先頭に付いているアイコン
        public void AddLabel(SkillType type) {
            // Only one icon is added per display, so later calls keep the first icon.
            if (_label != null) return;
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI_COMMON, "atkDisplay");
            mc.stop();

            if (type == SkillType.EXPAND_HP)
            {
                // EXPAND_HP shows frame 2 of the clip instead of the first.
                mc.gotoAndStop(2);
            }
            var atkIconSprite = new Display(mc);
            // Offset by minus 1% of the screen height, for example -10.8 on a screen 1080 pixels
            // tall.
            atkIconSprite.y = -Screen.height * 0.01f;
            AddLabel(atkIconSprite, "label_atk");
        }

        public IEnumerator AddMultiple(ExpressionType exprType, float multiple) {
            const float DELAY = 0.3f;
            // Waits 0.3 seconds, then applies the multiplier to the expression of the given type.
            return Routine.Then(DELAY, GetExpression(exprType).Multiple(multiple, false));
        }

        public override IEnumerator Calc() {
            // The label hides while the base calculation runs in parallel.
            return Routine2.Parallel(HideLabel(), base.Calc());
        }

        //クリティカルのスキルエフェクト名表示用
        private SkillEffectName effectTxt = null;
        private Routine2 effectTextTask = null;

        /// <summary>
        /// A null or empty skill id gives an empty routine. Otherwise the routine is built lazily,
        /// so removing the previous effect name and stopping its task happen when it runs.
        /// </summary>
        public IEnumerator ShowSkillEffectText(string skillId, SkillType skillType, bool hasBuffEffect = true) {
            if (string.IsNullOrEmpty(skillId))
            {
                return Routine2.Empty();
            }

            return Routine2.Lazy(() =>
            {
                if (effectTxt != null)
                {
                    removeChild(effectTxt);
                }

                if (effectTextTask != null)
                {
                    effectTextTask.Stop();
                }

                visible = true;
                _container.visible = true;
                _container.alpha = 1f;
                // Because && binds tighter than ||, this reads as (BUFF or PENETRATE, with
                // hasBuffEffect) or EXPAND_HP. EXPAND_HP therefore takes the label path whatever
                // hasBuffEffect is.
                if ((
                        skillType == SkillType.BUFF ||
                        skillType == SkillType.PENETRATE
                    ) &&
                    hasBuffEffect ||
                    skillType == SkillType.EXPAND_HP)
                {
                    return Routine2.Serial(
                        Routine2.Func(() => AddLabel(skillType)),
                        _isShow ? Show_Label() : Show());
                }
                else
                {
                    // The container is hidden and transparent here so that ShowATK can fade it in.
                    _container.visible = false;
                    _container.alpha = 0f;
                    // BUFF without hasBuffEffect only fades the number in and shows no effect
                    // name.
                    if (skillType == SkillType.BUFF) {
                        return ShowATK();
                    }
                    else {
                        effectTxt = new SkillEffectName(skillId);
                        // Placed half the primary size below the origin, which is 50 units given
                        // this class's 100.
                        effectTxt.y = PrimaryDispSize / 2;
                        addChild(effectTxt);
                        // The task is kept so that a later call can stop it before starting a new
                        // one.
                        effectTextTask = Routine2.Parallel(_isShow ? Routine2.Empty() : Show(), Routine2.Parallel(effectTxt.PlayOneShoot(), ShowATK()));
                        return effectTextTask;
                    }
                }
             });
        }

        public IEnumerator ShowATK() {
            // Fades the container's alpha from 0 to 1 and makes it visible when the tween starts.
            return Tween
                .Create(0f, 1f, 0.4f, 0.5f, Easing.easeInOutExpo)
                .OnStart(() => _container.visible = true)
                .OnUpdate((v) => _container.alpha = v)
                .ToRoutine();
        }

        protected override void ReachedHPBar() {
            // Returns itself to the pool before firing the last-damage-display callback.
            BattleObjectPool.ATKDispPool.Return(this);
            DoCallbackOnLastDmgDispDestroied();
        }

        public override void Destroy() {
            BattleObjectPool.ATKDispPool.Return(this);
            base.Destroy();
        }
    }
}
