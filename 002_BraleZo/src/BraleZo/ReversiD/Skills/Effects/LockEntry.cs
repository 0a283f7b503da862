/*
 * Forces one back-stage card of the own deck to be selected. The calc method picks a card from all
 * back-stage entries, and ForceSelectCard fixes that choice. A KPI entry is then logged unless the
 * skill runs as a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 後列固定
    /// </summary>
    public class LockEntry : AbstractSkillEffect
    {
        public LockEntry() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.LOCK_BS; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Only Deck_self is used, whatever the skill's region, unlike DeBuff, which picks the
            // deck by comparing regions.
            var deck = turnModel.Deck_self;
            var allcards = deck.BackStage.AllEntries;
            // The picked card goes to ForceSelectCard without any check in this method.
            var card = method.Value(turnModel, allcards);
            deck.BackStage.ForceSelectCard(card);
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as LockEntry;
            return (e != null && e.Type == this.Type);
        }
    }
}
