/*
 * Maps a skill definition to the particle id string used to load its effect bundle, using fixed
 * rules for some skill kinds and a JSON lookup table for the rest.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Presentations
{
    public class SkillParticleMapper
    {
        private readonly JSONNode _map;

        public SkillParticleMapper(string map)
        {
            this._map = SimpleJSON.JSON.Parse(map);
        }

        /// <summary>
        /// Checks run in order: traps, then group id, then PR before CTR, so a group id containing
        /// both takes the PR branch. A missing or empty map entry yields null.
        /// </summary>
        public string GetParticleId(ISkillDef skill)
        {
            if (skill.IsTrap) return "T";

            var groupId = SkillUtils.ToSkillGroupID(skill.Id);
            if (groupId == "NullSkillDef") return null;
            if (string.IsNullOrEmpty(groupId))
            {
                UnityEngine.Debug.LogError(string.Format("fail to create skill FX! skillID: {0}", skill));
                return null;
            }
            if (groupId.Contains("PR"))
            {
                var prefix = skill.Condition.Contains("FlippedSelf") ? "PR_" : "PR2_";
                return prefix + SkillUtils.GetProtectionType(skill);
            }
            if (groupId.Contains("CTR"))
            {
                return "CTR_" + SkillUtils.GetProtectionType(skill);
            }
            var fxId = _map[groupId];
            return string.IsNullOrEmpty(fxId) ? null : fxId;
        }
    }
}
