/*
 * Displays an attack or HP-expansion number, with an optional label or skill name, that travels to
 * an HP bar. Instances come from BattleObjectPool.ATKDispPool and go back to it when they reach
 * the bar or are destroyed. The constructor and the parameterless constructor plus Initialize set
 * them up the same way: blue style for EXPAND_HP, ATK style otherwise, at half the screen width
 * and 20% of its height. ShowSkillEffectText chooses one of three ways to appear: label, plain
 * fade-in, or skill name with fade-in.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using pumpkin.display;
using Plane = BraleZo.ReversiD.Common.Plane;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
    public class ATKDisplay : DamageDisplay
    {
        /// <summary>
        /// The skill name from the previous ShowSkillEffectText call; it is removed before a new
        /// one is shown so names do not stack.
        /// </summary>
        SkillEffectName effectTxt = default(SkillEffectName);
        /// <summary>
        /// The routine from the previous skill-name display; it is stopped on the next call.
        /// </summary>
        Routine2 effectTextTask;

        protected override int PrimaryDispSize { get { return 100; } }

        public ATKDisplay(float value_primary, SkillType skillType, HpBar dest, bool reqHpSync, UnityEngine.Rect? range = null)
            : base(null, skillType == SkillType.EXPAND_HP ? NumberStyle.BLUE : NumberStyle.ATK, skillType, value_primary,
                dest, SkillDamageType.NO_SKILL, reqHpSync, range)
        {
            Type = SkillDamageType.NO_SKILL;
            x = UnityEngine.Screen.width*0.5f;
            // Example: on a 1920x1080 screen the number starts at (960, 216).
            y = UnityEngine.Screen.height*0.2f;
            Location = new UnityEngine.Vector2(x,y);
        }

        /// <summary>
        /// Parameterless so pooled instances can be built first and set up later through
        /// Initialize.
        /// </summary>
        public ATKDisplay()
        {
        }

        /// <summary>
        /// Repeats the constructor setup for reuse, with the screen position recomputed at the
        /// current resolution.
        /// </summary>
        public void Initialize(SkillType skillType, float value, HpBar dest,
            bool reqHpSync, UnityEngine.Rect? range)
        {
            Initialize(null, skillType == SkillType.EXPAND_HP ? NumberStyle.BLUE : NumberStyle.ATK, skillType, value,
                dest, SkillDamageType.NO_SKILL, reqHpSync, range);
            x = UnityEngine.Screen.width*0.5f;
            y = UnityEngine.Screen.height*0.2f;
            Location = new UnityEngine.Vector2(x,y);
        }

        public void AddLabel(SkillType type)
        {
            // The label is added once per instance; later calls keep the first label.
            if (_label != null){return;}

            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI_COMMON, "atkDisplay");
            mc.stop();
            // Frame 2 of the clip is used for EXPAND_HP, and the default frame for other types.
            if (type == SkillType.EXPAND_HP) { mc.gotoAndStop(2); }
            var disp = new Display(mc);
            // Moves the label by 1% of the screen height, e.g. 10.8 units at 1080 pixels.
            disp.y = -UnityEngine.Screen.height * 0.01f;
            base.AddLabel(disp, "label_atk");
        }

        public IEnumerator AddMultiple(ExpressionType exprType, float multiple)
        {
            const float WAIT= 0.3f;
            // Waits 0.3 seconds, then runs the multiply routine for the given expression.
            return Routine.Then(WAIT,GetExpression(exprType).Multiple(multiple, false)); 
        }

        public override IEnumerator Calc()
        {
            // The label hides while the base calculation runs, not before it.
            return Routine2.Parallel(HideLabel(), base.Calc());
        }

        public IEnumerator ShowSkillEffectText(string skillId,SkillType skillType, bool hasBuffEffect = true)
        {
            // A missing skill ID shows nothing.
            if (string.IsNullOrEmpty(skillId)) { return Routine2.Empty(); }

            return Routine2.Lazy(() =>
            {
                if(effectTxt != null)
                {
                    this.removeChild(effectTxt);
                }

                if(effectTextTask != null)
                {
                    effectTextTask.Stop();
                }

                // Visibility and alpha are reset because a pooled instance may arrive hidden or
                // faded.
                visible = true;
                _container.visible = true;
                _container.alpha = 1;

                // BUFF and PENETRATE show the label only when hasBuffEffect is true; EXPAND_HP
                // always shows it. An already shown display plays only the label animation.
                if((skillType == SkillType.BUFF && hasBuffEffect) || (skillType == SkillType.PENETRATE && hasBuffEffect) || skillType == SkillType.EXPAND_HP)
                {
                    return Routine2.Serial(
                       Routine2.Func(()=> AddLabel(skillType)),
                       _isShow ? Show_Label() : Show());
                }
                else
                {
                    // The other paths hide the number first so ShowATK can fade it in from zero.
                    _container.visible = false;
                    _container.alpha = 0;

                    // A BUFF without the buff effect shows only the fading number, with no label
                    // and no skill name.
                    if(skillType == SkillType.BUFF)
                    {
                        return ShowATK();
                    }
                    else
                    {
                        effectTxt = new SkillEffectName(skillId);
                        // Puts the skill name half the primary size (100) down, so at y = 50.
                        effectTxt.y = PrimaryDispSize / 2;
                        this.addChild(effectTxt);

                        // Stored so that the next call can stop it before starting another.
                        effectTextTask = Routine2.Parallel(
                             _isShow ? Routine2.Empty() : Show(),
                             Routine2.Parallel(
                                 effectTxt.PlayOneShoot(0), ShowATK()
                                 )
                         );

                        return effectTextTask;
                    }
                }
            });
        }


        public IEnumerator ShowATK()
        {

            // Drives the container's alpha from 0 to 1 with an exponential ease, making it visible
            // when the tween starts.
            return Tween.Create(0, 1, 0.4f, 0.5f, Easing.easeInOutExpo)
                .OnStart(() =>
                    {
                        _container.visible = true;
                    })
                .OnUpdate((v) =>
                    {
                        _container.alpha = v;
                    })
                .ToRoutine();
        }


        #region DamageDisplayオーバーライド

        protected override void ReachedHPBar()
        {
            // Returned to the pool before the callback, so the callback sees this instance already
            // released.
            BattleObjectPool.ATKDispPool.Return(this);
            DoCallbackOnLastDmgDispDestroied();
        }

        public override void Destroy()
        {
            BattleObjectPool.ATKDispPool.Return(this);
            base.Destroy();
        }

        #endregion
    }
}
