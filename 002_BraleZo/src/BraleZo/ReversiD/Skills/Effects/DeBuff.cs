/*
 * Registers debuff entries in BuffRegistry for the cards chosen by the configured range. PLACED
 * targets the turn model's card, and BACKSTAGE targets the filtered back-stage cards of one deck.
 * Any other range targets filled board cells outside the turn region whose card has a non-primary
 * secondary skill. Each entry's amount is the calc method's value times Bonus, and the skill's
 * keep flag and the simulation flag are passed on. Range, tribe, minimum ATK and symbol filter
 * come from the JSON parameter, defaulting to BACKSTAGE, ALL and 0.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// デバフ
    /// </summary>
    public class DeBuff : AbstractSkillEffect
    {
        [JsonProperty]
        protected SkillRange _range;
        [JsonProperty]
        private Tribe _tribe;
        /// <summary>
        /// Minimum ATK a card needs; only the BACKSTAGE branch checks it.
        /// </summary>
        [JsonProperty]
        private int _absl;
        [JsonProperty]
        private FilterBySymbol _filter;

        public DeBuff(string param = null) : base(param)
        {
            if (param != null)
            {
                JSONNode native = JSON.Parse(param);
                this._range = SkillParamParser.Parse<SkillRange>("range", native, SkillRange.BACKSTAGE);
                this._tribe = SkillParamParser.Parse<Tribe>("tribe", native, Tribe.ALL);
                this._absl = SkillParamParser.Parse<int>("absl", native, 0);
                this._filter = new FilterBySymbol(native);
            }
        }

        /// <summary>
        /// for json initializer
        /// </summary>
        [JsonConstructor]
        public DeBuff(SkillRange range, Tribe tribe, FilterBySymbol filter) : base(null)
        {
            this._range = range;
            this._tribe = tribe;
            this._filter = filter;
        }

        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.DEBUFF; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (this._range == SkillRange.PLACED)
            {
                // PLACED registers a single entry under the card held by the turn model.
                BuffRegistry.Register(turnModel.Card.UqId, skill, method.Value(turnModel) * this.Bonus, skill.IsKeep, turnModel.IsSimulation);
            }
            else if (this._range == SkillRange.BACKSTAGE)
            {
                IDeck deck;
                List<ICard> backStageCardsList;
                // When the skill's region is the turn region the opponent's deck is used;
                // otherwise the own deck is used.
                if (turnModel.TurnRegion == skill.Region)
                {
                    deck = turnModel.Deck_opponent;
                }
                else
                {
                    deck = turnModel.Deck_self;
                }
                backStageCardsList = deck.BackStage.AllEntries;
                // A null entry list ends the effect here, which also skips the KPI log at the end.
                if (backStageCardsList == null)
                {
                    return;
                }
                // Cards must pass the symbol filter, have ATK of at least _absl, and match _tribe
                // unless it is ALL. For example, with _absl 300 a card with ATK 250 is skipped.
                this._filter.Value(backStageCardsList)
                    .Where(c => c.ATK >= this._absl)
                    .Where(c => this._tribe == Tribe.ALL || c.Tribe == this._tribe)
                    .ToList()
                    .ForEach(c =>
                    {
                        // method.Value is evaluated again for each card, so it is read once per
                        // target rather than once per effect.
                        BuffRegistry.Register(c.UqId, skill, method.Value(turnModel) * this.Bonus, skill.IsKeep, turnModel.IsSimulation);
                    });
            }
            else
            {
                // Cells in the turn region are excluded, and of the rest only cards with a
                // secondary skill that is not primary are touched.
                turnModel.Board.FilledCells
                    .Where(cell => !(cell.Region == turnModel.TurnRegion))
                    .Where(cell => cell.HasCard && cell.Card.Skill_Secondary != null)
                    .Where(cell => !cell.Card.Skill_Secondary.IsPrimary)
                    .Where(cell => cell.Card.Tribe == this._tribe || this._tribe == Tribe.ALL)
                    .ToList()
                    .ForEach(cell =>
                    {
                        BuffRegistry.Register(cell.Card.UqId, skill, method.Value(turnModel) * this.Bonus, skill.IsKeep, turnModel.IsSimulation);
                    });
            }
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as DeBuff;
            return (e != null && e.Type == this.Type);
        }

    }
}
