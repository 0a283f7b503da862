/*
 * Adds, flashes and removes the status icons that show lasting skill effects on the player's and
 * enemy's UI panels. AddStatusIcon filters skills through IsRequiredStatusIcon, then asks
 * DetermineTargetRegion which side or sides get the icon, testing the result as bit flags against
 * each side's region. Icons are keyed by a string built from the skill's unique id and primary
 * flag, so adding, flashing and removing the same skill agree on the key. Removal sends the key to
 * both panels, since the side is not worked out again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public static class StatusIconPresentation
    {
        /**
         * ステータスアイコンを追加する
         */
        public static IEnumerator AddStatusIcon(ISkill skill, Region playersRegion, bool isForced = false)
        {
            // isForced bypasses every filter except a null skill.
            if(!IsRequiredStatusIcon(skill, playersRegion, isForced))
            {
                return Routine2.Empty();
            }

            var opponentRegion = playersRegion.InvertRegion();
            var targetRegion = DetermineTargetRegion(skill, playersRegion, opponentRegion);
            // DetermineTargetRegion returns UNKNOWN for types none of its branches handle, such as
            // PARAM_CHANGE with neither PercentDown nor PercentUp.
            if(targetRegion == Region.UNKNOWN)
            {
                Debug.LogError(string.Format("adding status icon failed. unknown target region: {0}", skill));
                return Routine2.Empty();
            }

            var uqid = GetUqId(skill);
            var routine = Routine2.Parallel();
            // Each side is checked on its own, so a target holding both sides' flags puts icons on
            // both panels in one parallel routine.
            if((targetRegion & playersRegion) == playersRegion)
            {
                routine.Add(PlayerUI.Instance.Icon_status.AddIcon(skill.Id, uqid));
                // Poison icons also get their prevented state set under the same key.
                if(skill.Type == SkillType.POISON)
                {
                    routine.Add(PlayerUI.Instance.Icon_status.SetPrevent(skill.IsPrevented, uqid));
                }
            }

            if ((targetRegion & opponentRegion) == opponentRegion)
            {
                routine.Add(EnemyUI.Instance.Icon_status.AddIcon(skill.Id, uqid));
                if (skill.Type ==  SkillType.POISON)
                {
                    routine.Add(EnemyUI.Instance.Icon_status.SetPrevent(skill.IsPrevented, uqid));
                }
            }

            return routine;
        }

        /**
         * スキルのUQIDを返す
         */
        private static string GetUqId(ISkill skill)
        {
            // Removing "_conv" makes ids with and without it share one key; for example "A12_conv"
            // on a primary skill gives "A12[True]", while the card's secondary skill gets
            // "A12[False]".
            var id = skill.UqId;
            if (id.Contains("_conv"))
            {
                id = id.Replace("_conv", string.Empty);
            }
            return string.Format("{0}[{1}]", id, skill.IsPrimary);
        }

        /**
         * ステータスアイコンを表示するべきか判定する
         */
        public static bool IsRequiredStatusIcon(ISkill skill, Region playersRegion, bool isForced)
        {
            if(skill == null)
            {
                return false;
            }

            if(isForced)
            {
                return true;
            }

            // Watcher and clock-bomb definitions never get an icon unless forced.
            if(skill.SkillDef is LifeTimeWatcherDef)
            {
                return false;
            }

            if(skill.SkillDef is ClockBombDef || skill.SkillDef is ClockBombWatcherDef)
            {
                return false;
            }

            // A trap shows an icon only when it belongs to playersRegion; traps of the other side
            // stay hidden.
            if(skill.IsTrap && skill.Region != playersRegion)
            {
                return false;
            }

            // BUFF, HEAL, PENETRATE and SUMMON qualify only with IsKeep; the other listed types
            // always do. AVOID is not listed, so it gets an icon only when forced, even though
            // DetermineTargetRegion handles it.
            var type = skill.Type;
            if (type == SkillType.POISON) return true;
            if (type == SkillType.DEBUFF) return true;
            if (type == SkillType.LOCK_BS) return true;

            if (type == SkillType.PARAM_CHANGE) return true;
            if (type == SkillType.PROTECTION) return true;
            if (type == SkillType.COUNTER) return true;
            if (type == SkillType.UNDEAD) return true;
            if (type == SkillType.CONFUSION) return true;

            if (type == SkillType.BUFF && skill.IsKeep) return true;
            if (type == SkillType.HEAL && skill.IsKeep) return true;
            if (type == SkillType.PENETRATE && skill.IsKeep) return true;
            if (type == SkillType.CURSE) return true;
            if (type == SkillType.SUMMON && skill.IsKeep) return true;

            return false;
        }

        /**
         * スキルの種類によって、ステータスアイコンを出すべきリージョンが変わるので、
         * それをちゃんと判定する。
         */
        public static Region DetermineTargetRegion(ISkill skill, Region playersRegion, Region opponentRegion)
        {
            Region ret = Region.UNKNOWN;

            // CURSE ignores both given regions and lets its TargetTurn condition pick the region
            // from the skill's own region.
            if (skill.Type == SkillType.CURSE)
            {
                var ctCondition = skill.GetCondition<TargetTurn>();
                return ctCondition.GetTargetRegion(skill.Region);
            }

            // Harmful effects, including PercentDown parameter changes and confusion aimed at
            // ENEMY, go on the side opposite the skill's owner.
            if (skill.Type == SkillType.AVOID || skill.Type == SkillType.POISON || skill.Type == SkillType.DEBUFF || skill.Type == SkillType.LOCK_BS ||
                ( skill.Type == SkillType.PARAM_CHANGE && skill.GetSkillCalcMethod<PercentDown>() != null  ) ||
                ( skill.Type ==  SkillType.CONFUSION && skill.GetSkillCalcMethod<BackStagePicker>().GetTarget() == SkillTarget.ENEMY))
            {
                // For example, an enemy's poison inverts to the player's region, equals
                // playersRegion, and so lands on the player's panel.
                ret |= skill.Region.InvertRegion() != playersRegion ? opponentRegion : playersRegion;
            }
            else if (skill.Type == SkillType.BUFF ||
                      skill.Type == SkillType.PROTECTION ||
                     skill.Type == SkillType.COUNTER ||
                     ( skill.Type == SkillType.HEAL && skill.IsKeep ) ||
                     ( skill.Type == SkillType.PENETRATE && skill.IsKeep ) ||
                     ( skill.Type == SkillType.SUMMON && skill.IsKeep ) ||
                     ( skill.Type == SkillType.PARAM_CHANGE && skill.GetSkillCalcMethod<PercentUp>() != null ) ||
                     ( skill.Type ==  SkillType.CONFUSION && skill.GetSkillCalcMethod<BackStagePicker>().GetTarget() == SkillTarget.SELF))
            {
                // Beneficial effects, including PercentUp parameter changes and confusion aimed at
                // SELF, stay on the owner's side.
                ret |= skill.Region != playersRegion ? opponentRegion : playersRegion;
            }
            else if (skill.Type == SkillType.UNDEAD)
            {
                // An UNDEAD skill whose effect is not an Undead leaves ret at UNKNOWN.
                Undead undead = skill.Effect as Undead;
                if( undead != null )
                {
                    ret |= skill.Region.GetUndeadRegion(undead.Target);
                }
            }

            return ret;
        }

        /**
         * ステータスアイコンをフラッシュさせる
         */
        public static IEnumerator FlashStatusIcon(ISkill skill, bool isPlayers)
        {
            // Only one panel is flashed, chosen by isPlayers; the key is built the same way as in
            // AddStatusIcon so it finds the same icon.
            var statusIconManager = isPlayers ? PlayerUI.Instance.Icon_status : EnemyUI.Instance.Icon_status;
            var uqid = GetUqId(skill);

            return statusIconManager.FlashIcon(uqid);
        }

        /**
         * ステータスアイコンをまとめて削除する
         */
        public static IEnumerator RemoveStatusIcons(List<ISkill> deadSkills)
        {
            if(deadSkills == null)
            {
                return Routine2.Empty();
            }
            
            // All removals run in parallel, and null entries in the list become empty routines in
            // RemoveStatusIcon.
            return Routine2.Parallel(deadSkills.Select(skill => RemoveStatusIcon(skill)).ToArray()).EndTime(0.1f);
        }

        public static IEnumerator RemoveStatusIcon(ISkill deadSkill)
        {
            if(deadSkill == null) return Routine2.Empty();

            var uqid = GetUqId(deadSkill);
            return RemoveStatusIcon(uqid);
        }

        private static IEnumerator RemoveStatusIcon(string uqid)
        {
            // The panels are reached inside the lambda given to Lazy, and the key is sent to both,
            // so the icon is removed whichever side holds it.
            return Routine2.Lazy(() => Routine2.Parallel(
                PlayerUI.Instance.Icon_status.RemoveIcon(uqid),
                EnemyUI.Instance.Icon_status.RemoveIcon(uqid)));
        }
    }
}
