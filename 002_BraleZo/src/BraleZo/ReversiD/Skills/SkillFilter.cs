/*
 * Decides which skills a battle step should act on. A filter is built from the "var" object of a
 * JSON parameter or directly through the serializer constructor, and its skill type, combo, aura
 * and trap settings stay fixed afterwards. Filter hands each candidate to Match. Match accepts a
 * skill only when it is alive and not prevented, is placed or is an aura, and passes the combo,
 * aura, trap, skill type, flip, watcher and clock-bomb checks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using UniLinq;

namespace BraleZo.ReversiD.Skills
{
    public class SkillFilter
    {
        [JsonProperty]
        private readonly SkillType _skill;

        [JsonProperty]
        private readonly ComboFilter _isCombo;

        [JsonProperty]
        private readonly AuraFilter _isAura;

        [JsonProperty]
        private readonly bool _isTrap;

        public SkillFilter(JSONNode param)
        {
            // With a null parameter, every field keeps its default value.
            if (param == null)
                return;

            var varObj = param["var"];
            _skill = varObj["skill"] != null ? CommonDefinition.EffectStrToSkillType(varObj["skill"].Value) : SkillType.UNKNOWN;
            // A present is_combo key becomes a hard requirement either way: true maps to
            // RequiredCombo and false to NeverCombo. Only an absent key leaves DoesntMatter, and
            // is_aura below follows the same three-way mapping.
            _isCombo = varObj["is_combo"] != null ? (varObj["is_combo"].AsBool ? ComboFilter.RequiredCombo : ComboFilter.NeverCombo) : ComboFilter.DoesntMatter;
            _isAura = varObj["is_aura"] != null ? (varObj["is_aura"].AsBool ? AuraFilter.RequiredAura : AuraFilter.NeverAura) : AuraFilter.DoesntMatter;
            _isTrap = varObj["is_trap"].AsBool;
        }
        [JsonConstructor]
        public SkillFilter(SkillType skill, ComboFilter isCombo, AuraFilter isAura, bool isTrap)
        {
            _skill = skill;
            _isCombo = isCombo;
            _isAura = isAura;
            _isTrap = isTrap;
        }

        // isCombo
        [JsonIgnore]
        public bool IsCombo
        {
            get
            {
                return _isCombo == ComboFilter.RequiredCombo;
            }
        }
        [JsonIgnore]
        public bool IsSkill
        {
            get
            {
                // This is not the inverse of a separate skill flag: it is true for both
                // DoesntMatter and NeverCombo, so only a RequiredCombo filter reports false.
                return _isCombo != ComboFilter.RequiredCombo;
            }
        }
        // isPoison
        [JsonIgnore]
        public bool IsPoison
        {
            get
            {
                return _skill == SkillType.POISON;
            }
        }
        // isTrap
        [JsonIgnore]
        public bool IsTrap
        {
            get
            {
                return _isTrap;
            }
        }

        [JsonIgnore]
        public SkillType TargetSkillType
        {
            get
            {
                return _skill;
            }
        }

        /// <summary>
        /// Filter technique
        /// </summary>
        public IEnumerable<ISkill> Filter(
            List<ISkill> targetSkills, IFlipLines flipLineList, TrapComboStatusManager tcsm, bool isClockBombTraverse, List<SummonInfo> summonInfos = null)
        {
            // Where is lazy, so Match runs only when the result is enumerated. It reads the flip
            // lines, combo manager and summon list as they are at that moment, and enumerating
            // twice repeats every check.
            return targetSkills.Where(s =>
            {
                return Match(
                    s,
                    flipLineList,
                    tcsm,
                    isClockBombTraverse,
                    summonInfos
                    );
            });
        }
        public bool Match(
            ISkill targetSkill, IFlipLines flipLineList, TrapComboStatusManager tcsm, bool isClockBombTraverse, List<SummonInfo> summonInfos)
        {
            // Every check is computed before the chain below combines them, so each helper runs
            // for every candidate even when an earlier check already fails.
            var validateAboutLive = !targetSkill.IsDead && !targetSkill.IsPrevented;
            // Auras pass without a board location; any other skill needs one.
            var validateAboutExistance = targetSkill.IsAura || targetSkill.HasLocation;
            var validateAboutCombo = MatchAsCombo(targetSkill, tcsm);
            // This is an exact match, so a trap filter selects only traps and a non-trap filter
            // excludes them.
            var validateAboutTrap = _isTrap == targetSkill.IsTrap;
            var validateAboutAura = MatchAsAura(targetSkill);
            // UNKNOWN acts as a wildcard for the skill type.
            var validateAboutSkillType = _skill == SkillType.UNKNOWN || targetSkill.Type == _skill;
            var validateAboutFlip = ValidateAboutFlip(targetSkill, flipLineList, summonInfos);
            var validateAsClockWatcher = ValidateAsClockWatcher(targetSkill);
            // This works like the trap check: a clock-bomb traversal accepts only clock-bomb
            // skills, and any other traversal rejects them.
            var validateAboutClockBomb = isClockBombTraverse == SkillUtils.IsClockBombSkill(targetSkill);

            var result =
                !validateAboutLive ? false :
                !validateAboutExistance ? false :
                !validateAboutCombo ? false :
                !validateAboutTrap ? false :
                !validateAboutAura ? false :
                !validateAboutSkillType ? false :
                !validateAboutFlip ? false :
                !validateAsClockWatcher ? false :
                !validateAboutClockBomb ? false : true;
            
            return result;
        }

        private bool MatchAsAura(ISkill targetSkill)
        {
            return _isAura == AuraFilter.DoesntMatter
                || (_isAura == AuraFilter.RequiredAura && targetSkill.IsAura)
                || (_isAura == AuraFilter.NeverAura && !targetSkill.IsAura);
        }
        
        private bool MatchAsCombo(ISkill targetSkill, TrapComboStatusManager tcsm)
        {
            // RequiredCombo accepts only a non-primary skill whose combo the manager reports
            // active. NeverCombo accepts only primary skills, and tcsm is consulted only in the
            // RequiredCombo case.
            return _isCombo == ComboFilter.DoesntMatter
                || (_isCombo == ComboFilter.RequiredCombo && !targetSkill.IsPrimary && tcsm.IsComboActive(targetSkill))
                || (_isCombo == ComboFilter.NeverCombo && targetSkill.IsPrimary);
        }

        private bool IsSummonedAtCurrentTurn(ISkill targetSkill, List<SummonInfo> summonInfos)
        {
            // isFlippedCheckの条件より、必ずPrimaryスキルで呼ばれている
            return summonInfos != null && summonInfos.Any(info => info.CreatedSkill_Primary != null && info.CreatedSkill_Primary.UqId == targetSkill.UqId);
        }

        private bool ValidateAboutFlip(ISkill targetSkill, IFlipLines flipLineList, List<SummonInfo> summonInfos)
        {
            // A skill passes if the filter targets traps, if it was summoned this turn, if no flip
            // list was given, or if no flip sits at its location. A skill on a square flipped in
            // this step is therefore rejected unless it was just summoned.
            return _isTrap
                || IsSummonedAtCurrentTurn(targetSkill, summonInfos)
                || flipLineList == null
                || !flipLineList.Flips.Any(flip => flip.Location.Equals(targetSkill.Location));
        }

        private bool ValidateAsClockWatcher(ISkill targetSkill)
        {
            // Skills whose definition is a lifetime or clock-bomb watcher are always rejected.
            return !(targetSkill.SkillDef is LifeTimeWatcherDef)
                && !(targetSkill.SkillDef is ClockBombWatcherDef);
        }
    }
}
