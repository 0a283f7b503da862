/*
 * Maps a skill definition to the id of the particle effect to load for it, using a JSON table
 * parsed once at construction for most skills and fixed prefixes for traps and for skill groups
 * containing "PR" or "CTR".
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using System;
using System.Linq;
using UnityEngine;
using Skills = BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public class SkillParticleMapper
    {
        private readonly JSONNode _map;

        public SkillParticleMapper(String map)
        {
            _map = JSON.Parse(map);
        }

        public string GetParticleId(ISkillDef skill)
        {
            if(skill.IsTrap) return "T";

            string skillGroup = skill.Id.ToSkillGroupID();
            if (skillGroup == "NullSkillDef")
            {
                return null;
            }

            if (string.IsNullOrEmpty(skillGroup))
            {
                Debug.LogError(string.Format("fail to create skill FX! skillID: {0}", skill));
                return null;
            }

            // "PR" is tested before "CTR", so a group containing both gets a PR id; the prefix
            // further depends on whether the skill's condition contains "FlippedSelf".
            if(skillGroup.Contains("PR"))
            {
                var type = skill.Condition.Contains("FlippedSelf") ? "PR_" : "PR2_";
                return type + skill.GetProtectionType();
            }

            if(skillGroup.Contains("CTR"))
            {
                return "CTR_"+skill.GetProtectionType();
            }

            // A missing or empty table entry yields null, which LoadFx treats as a failed lookup
            // and logs.
            JSONNode effect = _map[skillGroup];
            return string.IsNullOrEmpty(effect) ? null : (string)effect;
        }
    }
}
