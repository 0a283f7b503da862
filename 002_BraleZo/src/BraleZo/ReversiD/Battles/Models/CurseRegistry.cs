/*
 * Keeps a flat list of curse entries, each tying a skill id to a cursed card id and a damage
 * value. Register appends entries, UnRegister removes them by skill, and the query methods filter
 * the same list by card id to count entries, sum damage or list the cursing skills.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// Curse情報を管理するクラス
    /// 
    /// 【仕様】 
    /// 2017/3/9時点
    /// 1スキルにつき1エントリ（ダメージ1どんな数字でも1エントリ）
    /// </summary>
    public class CurseRegistry : IGetCursed
    {

        /// <summary>
        /// Entries stay in registration order, and the same skill and card pair may appear more
        /// than once because Register does no duplicate check.
        /// </summary>
        List<CurseInfo> _registry = new List<CurseInfo>();

        public CurseRegistry()
        {

        }

        public void Register(string skillUqId, string cardUqId, int curseDmg, bool isSimulation)
        {
            if (string.IsNullOrEmpty(skillUqId))
            {
                Debug.LogError("curseUqId is null.");
                return;
            }
            if (string.IsNullOrEmpty(cardUqId))
            {
                Debug.LogError("cardUqId is null.");
                return;
            }
            // Each call appends a new entry, so registering the same skill twice makes its damage
            // count twice in the sums below.
            _registry.Add(new CurseInfo()
            {
                SkillUqId = skillUqId,
                CardUqId = cardUqId,
                Damage = curseDmg,
            });
        }

        public void UnRegister(string skillUqId)
        {
            if (string.IsNullOrEmpty(skillUqId))
            {
                Debug.LogError("skill is null.");
                return;
            }
            // Removes every entry carrying this skill id, whichever cards those entries target.
            _registry.RemoveAll((CurseInfo cInfo) => cInfo.SkillUqId == skillUqId);
        }

        public bool HasCursed()
        {
            return !(_registry.Count == 0);
        }

        public bool HasCursed(string cardUqId)
        {
            return !string.IsNullOrEmpty(cardUqId) && _registry.Any((CurseInfo cInfo) => cInfo.CardUqId == cardUqId);
        }

        public int GetCurseDmg(string cardUqId)
        {
            if (string.IsNullOrEmpty(cardUqId))
            {
                return 0;
            }
            var cInfoListPerCard = _registry.Where((CurseInfo cInfo) => cInfo.CardUqId == cardUqId).ToList();
            // Aggregate without a seed throws on an empty sequence, so the empty case returns 0
            // first; e.g. entries of 3 and 5 on the card give 8, and a single entry of 4 gives 4.
            return cInfoListPerCard.Count != 0 ? cInfoListPerCard.Count != 1 ? cInfoListPerCard.Select((i) => i.Damage).Aggregate((a, b) => a + b) : cInfoListPerCard[0].Damage : 0;
        }

        public int GetCurseAmount(string cardUqId)
        {
            // There is no empty-id guard here, but Register never stores an empty card id, so a
            // null or empty argument counts 0.
            return _registry.Count((CurseInfo cInfo) => cInfo.CardUqId == cardUqId);
        }

        public int GetTotalCurseDmg()
        {
            return _registry.Count != 0 ? _registry.Count != 1 ? _registry.Select((i) => i.Damage).Aggregate((a, b) => a + b) : _registry.First().Damage : 0;
        }

        public List<string> GetCurseOwnerUqIds(string cardUqId)
        {
            // Skill ids come back in registration order, repeated once per entry.
            return _registry.Where((CurseInfo cInfo) => cInfo.CardUqId == cardUqId).Select((CurseInfo cInfo) => cInfo.SkillUqId).ToList();
        }

    }

    public struct CurseInfo
    {
        public string CardUqId;
        public string SkillUqId;
        public int Damage;

        public override string ToString()
        {
            return string.Format("CurseInfo <skill: {0}, card: {1}, dmg: {2}>", this.SkillUqId, this.CardUqId, this.Damage);
        }
    }
}
