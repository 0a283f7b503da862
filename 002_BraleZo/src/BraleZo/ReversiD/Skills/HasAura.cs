/*
 * Condition that passes when at least one live aura skill is the primary skill of a card in a
 * chosen backstage. The target picks that backstage relative to the skill's own side, and an
 * optional skill type narrows which auras count.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
    public class HasAura : DefaultCondition
    {
        /// <summary>
        /// Get SkillTarget from constructor parameter
        /// </summary>
		[JsonProperty]
        private readonly SkillTarget _target;

        /// <summary>
        /// Get SkillType from constructor parameter
        /// </summary>
		[JsonProperty]
        private readonly SkillType _type;

        public HasAura(JSONNode param)
        {
            _type = param["var"]["skill"] != null ? CommonDefinition.EffectStrToSkillType(param["var"]["skill"]) : default(SkillType);
            _target = param["var"]["target"] != null ? ToEnum<SkillTarget>(param["var"]["target"]) : default(SkillTarget);
        }

        [JsonConstructor]
		public HasAura(SkillTarget target)
		{
			// Only the target is restored here, so _type keeps its default value.
			_target = target;
		}

		public override bool CanInvoke (ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // SELF picks the skill owner's backstage: the own deck's when the skill's region is
            // the turn region, otherwise the opponent's. Any other target picks the other side.
            var backstage = _target == SkillTarget.SELF ? (skill.Region == mVisitor.TurnRegion ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage) : 
                skill.Region == mVisitor.TurnRegion ? mVisitor.Deck_opponent.BackStage : mVisitor.Deck_self.BackStage;

            var count = visitor.StateMachine.AllSkills.Count(s =>
                    (_type == SkillType.UNKNOWN || s.Type == _type) &&
                    !s.IsPrevented && !s.IsDead && s.IsAura &&
                    backstage.AllEntries.Any(c => c.Skill_Primary != null && c.Skill_Primary.UqId == s.UqId)
            );

            return count > 0;
        }
	}
}
