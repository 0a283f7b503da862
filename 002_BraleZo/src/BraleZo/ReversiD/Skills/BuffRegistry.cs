/*
 * Keeps, for each card unique id, a table mapping skills to multipliers, and answers queries by
 * multiplying the selected multipliers, giving 1 when none are selected. Register fills the tables
 * and UnRegister removes a skill from every card. A shared KeepSkills list decides which values
 * the WithoutKeepSkill and KeepSkill getters include. SnapShot saves a copy and RevertToSnapShot
 * restores it, so SnapShot must run first. All state is static, so every caller in the process
 * shares one registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Skills
{
    public static class BuffRegistry
    {
        /// <summary>
        /// Maps a card unique id to the multiplier each registered skill applies to that card;
        /// GetDebuff treats values below 1 as debuffs and GetBuff treats values above 1 as buffs.
        /// </summary>
        static Dictionary<string, Dictionary<ISkill, float>> cardUqIdToDic;
        /// <summary>
        /// One list covers all cards, so a skill marked here counts as kept on every card it is
        /// registered on, and UnRegister leaves this list unchanged.
        /// </summary>
        static List<ISkill> KeepSkills;

        /// <summary>
        /// Copies taken by SnapShot; null until the first SnapShot and again after Destroy.
        /// </summary>
        static Dictionary<string, Dictionary<ISkill, float>> _tmp_cardUqIdToDic;
        static List<ISkill> _tmp_auras;

        static BuffRegistry()
        {
            Initialize();
        }

        public static void Initialize()
        {
            cardUqIdToDic = new Dictionary<string, Dictionary<ISkill, float>>();
            KeepSkills = new List<ISkill>();
        }

        /// <summary>
        /// After this, Initialize must run again before Register or the getters, which use the
        /// tables without null checks.
        /// </summary>
        public static void Destroy()
        {
            cardUqIdToDic = null;
            KeepSkills = null;

            _tmp_cardUqIdToDic = null;
            _tmp_auras = null;
        }

        /// <summary>
        /// A skill already on the card is ignored, value and isKeep included, so the first
        /// registration wins; a new inner table joins the outer one only after its first entry is
        /// added.
        /// </summary>
        public static void Register(string cardUqId, ISkill skill, float value, bool isKeep, bool isSimulation)
        {
            if (String.IsNullOrEmpty(cardUqId))
            {
                UnityEngine.Debug.LogError(String.Format("BuffRegistry can't register skill[{0}] because of invalid cardUqId", skill.Id));
                return;
            }

            var skillToBuff = cardUqIdToDic.ContainsKey(cardUqId) ? cardUqIdToDic[cardUqId] : new Dictionary<ISkill, float>();
            if (skillToBuff.ContainsKey(skill))
            {
                return;
            }
            if (isKeep && !KeepSkills.Contains(skill))
            {
                KeepSkills.Add(skill);
            }
            skillToBuff.Add(skill, value);
            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                cardUqIdToDic.Add(cardUqId, skillToBuff);
            }
        }

        public static void UnRegister(ISkill skill)
        {
            if (null == cardUqIdToDic) return;
            // ToList takes a copy of the values before iterating; a card whose table becomes empty
            // keeps its entry.
            cardUqIdToDic.Values.ToList()
                .ForEach(skillToBuff =>
            {
                if (skillToBuff.ContainsKey(skill))
                {
                    skillToBuff.Remove(skill);
                }
            });
        }

        /// <summary>
        /// Multiplies every non-kept value, buffs and debuffs alike; with 1.5 and 0.5 non-kept and
        /// 2 kept, the result is 0.75.
        /// </summary>
        public static float GetBuff_WithoutKeepSkill(string cardUqId)
        {
            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                return 1f;
            }

            var values = cardUqIdToDic[cardUqId]
               .Where(kvp => !KeepSkills.Contains(kvp.Key))
               .Select(kvp => kvp.Value);
            return values.Count() != 0 ? values.Aggregate((a, b) => a * b) : 1f;
        }

        /// <summary>
        /// Uses the same non-kept set restricted to values below 1, which gives 0.5 for the example
        /// above.
        /// </summary>
        public static float GetDeBuff_WithoutKeepSkill(string cardUqId)
        {
            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                return 1f;
            }

            var debuffs = cardUqIdToDic[cardUqId]
                .Where(kvp => !KeepSkills.Contains(kvp.Key))
                .Where(kvp => kvp.Value < 1f)
                .Select(kvp => kvp.Value);
            return debuffs.Count() != 0 ? debuffs.Aggregate((a, b) => a * b) : 1f;
        }

        /// <summary>
        /// Multiplies the kept values alone, giving 2 for the example.
        /// </summary>
        public static float GetKeepSkillBuff(string cardUqId)
        {
            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                return 1f;
            }

            var values = cardUqIdToDic[cardUqId]
                .Where(kvp => KeepSkills.Contains(kvp.Key))
                .Select(kvp => kvp.Value);
            return values.Count() != 0 ? values.Aggregate((a, b) => a * b) : 1f;
        }

        /// <summary>
        /// Multiplies every value, kept or not, giving 1.5 for the example.
        /// </summary>
        public static float GetBuffTotal(string cardUqId)
        {
            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                return 1f;
            }

            var values = cardUqIdToDic[cardUqId]
                .Select(kvp => kvp.Value);
            return values.Count() != 0 ? values.Aggregate((a, b) => a * b) : 1f;
        }

        /// <summary>
        /// Multiplies values above 1, kept or not, which gives 3 for the example; a null or empty
        /// id is logged and yields 1.
        /// </summary>
        public static float GetBuff(string cardUqId)
        {
            if (String.IsNullOrEmpty(cardUqId))
            {
                UnityEngine.Debug.LogError("card uqid is null");
                return 1f;
            }

            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                return 1f;
            }

            var values = cardUqIdToDic[cardUqId]
                .Where(v => v.Value > 1f)
                .Select(kvp => kvp.Value);
            return values.Count() != 0 ? values.Aggregate((a, b) => a * b) : 1f;
        }

        /// <summary>
        /// Multiplies values below 1, kept or not, which gives 0.5 for the example; a null or empty
        /// id is logged and yields 1.
        /// </summary>
        public static float GetDebuff(string cardUqId)
        {
            if (String.IsNullOrEmpty(cardUqId))
            {
                UnityEngine.Debug.LogError("card uqid is null");
                return 1f;
            }

            if (!cardUqIdToDic.ContainsKey(cardUqId))
            {
                return 1f;
            }

            var values = cardUqIdToDic[cardUqId]
                .Where(v => v.Value < 1f)
                .Select(kvp => kvp.Value);
            return values.Count() != 0 ? values.Aggregate((a, b) => a * b) : 1f;
        }

        /// <summary>
        /// Returns the skill's own multiplier on the card, or 1 when the card or the skill is
        /// absent.
        /// </summary>
        public static float GetBuffAt(string cardUqId, ISkill skill)
        {
            return (cardUqIdToDic.ContainsKey(cardUqId)
                && cardUqIdToDic[cardUqId].Count(kvp => kvp.Key == skill) > 0)
                   ? cardUqIdToDic[cardUqId].FirstOrDefault(kvp => kvp.Key == skill).Value
                   : 1f;

        }

        /// <summary>
        /// Returns the live inner table, so a caller's edits change the registry; null when the
        /// card has no table.
        /// </summary>
        public static Dictionary<ISkill, float> GetBuffDic(string cardUqId)
        {
            return !cardUqIdToDic.ContainsKey(cardUqId) ? null : cardUqIdToDic[cardUqId];
        }

        /// <summary>
        /// Both levels are copied, so later Register or UnRegister calls do not reach the saved
        /// tables.
        /// </summary>
        public static void SnapShot()
        {
            _tmp_cardUqIdToDic = cardUqIdToDic.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToDictionary(kvp2 => kvp2.Key, kvp2 => kvp2.Value));
            _tmp_auras = new List<ISkill>(KeepSkills);
        }

        /// <summary>
        /// Deep-copies one level, so the live state shares no inner table with the snapshot and a
        /// second revert restores the saved state.
        /// </summary>
        public static void RevertToSnapShot()
        {
            cardUqIdToDic = _tmp_cardUqIdToDic.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToDictionary(kvp2 => kvp2.Key, kvp2 => kvp2.Value));
            KeepSkills = new List<ISkill>(_tmp_auras);
        }

        /// <summary>
        /// With a single card the id prefix is left out; with several, each card gets its own "id:
        /// dump" line.
        /// </summary>
        public static string DumpAll()
        {
            if (null == cardUqIdToDic || cardUqIdToDic.Count == 0) return string.Empty;
            if(cardUqIdToDic.Count == 1)
            {
                var cardUqId = cardUqIdToDic.ElementAt(0).Key;
                return Dump(cardUqId);
            }
            return cardUqIdToDic.Keys
                .Select(cardUqId => String.Format("{0}: {1}", cardUqId, Dump(cardUqId)))
                .Aggregate((a, b) => a + "\n" + b);
        }

        /// <summary>
        /// Joins the multipliers with " x " and appends their product, for example "1.5 x 0.5 =
        /// 0.75"; a card that is absent or has no entries gives "1".
        /// </summary>
        public static string Dump(string cardUqId)
        {
            var total = GetBuffTotal(cardUqId);
            var steps = !cardUqIdToDic.ContainsKey(cardUqId) || cardUqIdToDic[cardUqId].Count == 0 ? string.Empty :
                cardUqIdToDic[cardUqId].Values
                .Select(v => v.ToString())
                .Aggregate((a, b) => a + " x " + b);
            return string.IsNullOrEmpty(steps) ? "1" : String.Format("{0} = {1}", steps, total);
        }

    }
}
