/*
 * Records curse values against backstage cards. The method must be an IndependentCalcMethodGroup,
 * whose slot 0 picks cards and whose slot 1 gives the curse strength. When the skill has a
 * BackStagePicker or CursedPiecePicker, each picked card gets its own caster skill in state "2M",
 * fixed to that card. Otherwise the picker's parameterless Value<ICard>() supplies a single card.
 * Finally, every picked card is registered in turnModel.Curse under this skill's UqId with the
 * truncated strength.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// バックステージの選ばれた種類の呪印を発動不能状態にします。
    /// </summary>
    public class Curse : AbstractSkillEffect
    {
        public Curse(string param = null)
            : base(param)
        {
        }

        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.CURSE; }
        }

        public static bool HasAvailableCalcMethod(ISkill skill)
        {
            // Checks the skill's own methods through SkillUtils.GetMethod, not the method argument
            // passed to Invoke.
            return SkillUtils.GetMethod<BackStagePicker>(skill) != null ||
                SkillUtils.GetMethod<CursedPiecePicker>(skill) != null;
        }

        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
            )
        {
            var multiMethod = method as IndependentCalcMethodGroup;
            if (multiMethod == null)
            {
                Debug.LogError("invalid method.");
                return;
            }

            List<ICard> priorityPicks;

            // The code expects the group to hold a picker in slot 0 and a value-giving modifier in
            // slot 1.
            var backStagePicker = multiMethod[0];
            var cardModifier = multiMethod[1];

            if (HasAvailableCalcMethod(skill))
            {
                // Passes null as the exclusions argument, so this call supplies no list of cards
                // to skip.
                priorityPicks = backStagePicker.Value<ICard>(turnModel, skill, null).ToList();
                priorityPicks.ForEach(card =>
                {
                    Debug.Log(string.Format("[Skill] 呪いの対象決定: {0}", card));

                    // Each picked card gets a SpecificPicker tied to it alone, paired with the
                    // same modifier.
                    var specificPicker = new SpecificPicker(card);

                    var secondary = new IndependentCalcMethodGroup(new ICalcMethod[]{
                        specificPicker,
                        cardModifier
                    });

                    // The caster reuses this skill's definition, start condition and effect, but
                    // takes the TargetTurn condition, so this Curse effect runs again later with
                    // the fixed card.
                    var caster = new Skill(
                        skill.SkillDef,
                        skill.Condition_Start,
                        SkillUtils.GetCondition<TargetTurn>(skill),
                        skill.Effect,
                        secondary
                        );

                    // Each caster is registered in state "2M", one registration per picked card.
                    stateMachine.GetState("2M").RegisterInvokingSkill(caster, true);

                });
            }
            else
            {
                // Without a picker method, slot 0 must override Value<ICard>();
                // AbstractCalcMethod's default for that overload throws.
                priorityPicks = new List<ICard>() { backStagePicker.Value<ICard>() };
            }

            // 値を記録
            var curseValue = (int)cardModifier.Value(turnModel);
            priorityPicks.ToList().ForEach(card =>
            {
                // The simulation flag is passed along with each entry, keyed by skill UqId and
                // card UqId.
                turnModel.Curse.Register(skill.UqId, card.UqId, curseValue, turnModel.IsSimulation);
            });
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            Curse o = obj as Curse;
            return o != null && o.Type == Type;
        }
    }
}
