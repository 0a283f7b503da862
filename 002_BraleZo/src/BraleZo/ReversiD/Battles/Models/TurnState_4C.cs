/*
 * Starts the placed skill when it is not an aura, is not dead and its start condition holds. Exec
 * marks it started and calls the helpers that create lifetime and clock-bomb skills where needed.
 * It then records the skill as Invoked_4C and in Invoked_AllSkills. It invokes the skill
 * immediately only in some cases and otherwise registers it or leaves it to later steps.
 * Presentation plays the skill effect and then the status icons.
 */
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4C : TurnState
    {
        public TurnState_4C() : base("4C", "スキル発動") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            ISkill skill = mVisitor.PlacedSkill;
            return !skill.IsAura && !skill.IsDead && skill.CanStart(mVisitor, visitor);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            ISkill skill = mVisitor.PlacedSkill;
            // 4D selects only started skills, so this flag has to be set before that step checks.
            skill.IsStarted = true;

            TurnState.CreateLifeTimeSkillIfNeed(skill, stateMachine, mVisitor);
            TurnState.CreateClockBombSkillIfNeed(skill, stateMachine, mVisitor);

            visitor.Invoked_4C = skill;
            // Kept apart from starting, because a skill can pass CanStart here and still fail
            // CanInvoke.
            visitor.CanInvokePlacedSkill = skill.CanInvoke(mVisitor, visitor);
            visitor.Invoked_AllSkills.Add(skill);

            //　①配置されたスキルがp-sの時、呼びだし
            //　③合成スキルの時
            //　④両面カウンターの時
            if (!SkillUtils.IsClockBombSkill(skill) && SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) && SkillUtils.GetCondition<FlippedSelf>(skill) == null)
            {
                // Invoked at once only when the skill is not a clock bomb, passes the PR_S check
                // and has no FlippedSelf condition.
                skill.Invoke(skill, mVisitor, stateMachine);
            }
            else if (SkillUtils.IsCompositeSkill(skill))
            {
                // Composite skills are invoked here; 4D then picks up their invoked children
                // through IsInvokedCompositeChild.
                skill.Invoke(skill, mVisitor, stateMachine);
            }
            else if (SkillUtils.IsBothCounter(skill))
            {
                // Both-counter skills are only registered on the state machine, not invoked.
                TurnState.RegisterBothCounter(stateMachine, skill);
            }

            // Confusion and curse skills log a KPI entry with value 0 at start.
            if (skill.Type == SkillType.CONFUSION || skill.Type == SkillType.CURSE)
            {
                mVisitor.AddKPILog(skill, 0F);
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            ISkill skill = modelVisitor.PlacedSkill;
            bool isBuffType = skill.Type == SkillType.BUFF;
            bool isPenetrateType = skill.Type == SkillType.PENETRATE;

            // The skill effect plays first. A composite skill then shows icons for each invoked
            // child in parallel; any other skill shows only its own icon.
            var task = Routine2.Serial(
                BattlePresentation.SkillFX(pVisitor, modelVisitor, skill, modelVisitor.Card.Id, modelVisitor.Card.CharacterVoice),
                SkillUtils.IsCompositeSkill(skill) ? Routine2.Parallel(modelVisitor.InvokedCompositeChildSkill.Select((childSkill) => StatusIconTask_4C(childSkill, modelVisitor))) : StatusIconTask_4C(skill, modelVisitor)
            );

            if (isBuffType || isPenetrateType)
            {
                // A kept buff or penetrate skill also gets its icon, played in parallel with the
                // whole sequence rather than after it.
                if (skill.IsKeep)
                {
                    return Routine2.Parallel(
                        task,
                        StatusIconPresentation.AddStatusIcon(skill, modelVisitor.PlayersRegion, false)
                    );
                }
            }

            return task;
        }

        /// <summary>
        /// Only lock, parameter-change and curse skills get an icon here; other types yield an
        /// empty routine.
        /// </summary>
        private IEnumerator StatusIconTask_4C(ISkill skill, ModelVisitor mVisitor)
        {
            return (skill.Type == SkillType.LOCK_BS || skill.Type == SkillType.PARAM_CHANGE || skill.Type == SkillType.CURSE)
                ? StatusIconPresentation.AddStatusIcon(skill, mVisitor.PlayersRegion, false)
                : Routine2.Empty();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4C());
        }
    }
}
