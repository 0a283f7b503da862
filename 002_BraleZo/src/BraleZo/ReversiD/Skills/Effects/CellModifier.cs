/*
 * Rewrites board cells into another cell kind. The string constructor builds cell filters from the
 * JSON parameter and reads the target kind from var.cell_to; the JSON constructor restores both
 * directly. Invoke narrows all board cells with PreFilter, drops cells already in the turn's
 * modification registry, and lets the calc method choose targets using a seed from the turn model.
 * It then registers one modification per target cell. Which registration overload is used depends
 * on the kind each cell finally resolves to.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// セル書換え
    /// </summary>
    public class CellModifier : AbstractSkillEffect
    {
        /// <summary>
        /// Serialized so the JSON constructor can restore it. It is null when the string
        /// constructor receives a null param.
        /// </summary>
        [JsonProperty]
        protected readonly CellKind _modifyTo;
        public CellModifier(string param = null) : base(param)
        {
            if (param == null) return;

            this.Filters = CellFilterFactory.Create(param);

            var n = JSON.Parse(param);
            var var = n["var"];
            // A missing var node or a missing cell_to key both yield "empty"; for example,
            // {"var":{}} gives CellKind("empty").
            _modifyTo = new CellKind(var != null ? (var["cell_to"] != null) ? var["cell_to"].Value : "empty" : "empty");
        }

        [JsonConstructor]
        public CellModifier(List<ICellFilter> filters, CellKind modifyTo) : base(null)
        {
            this.Filters = filters;
            this._modifyTo = modifyTo;
        }

        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.CELL_MODIFY; }
        }

        public List<ICellFilter> Filters { get; private set; }


        /// <summary>
        /// When the target kind is null, empty or any, every cell passes. Otherwise only empty
        /// cells that do not already match the target kind for the skill's region remain.
        /// </summary>
        public IEnumerable<ICell> PreFilter(IEnumerable<ICell> cells, Region skillRegion)
        {
            if (this._modifyTo == null || this._modifyTo.IsEmpty || this._modifyTo.IsAny)
            {
                return cells;
            }
            else
            {
                return cells.Where(cell => cell.IsEmpty && !cell.IsMatch(this._modifyTo, skillRegion));
            }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (this.Filters == null)
            {
                Debug.LogError("CellModifier has no filters.");
                return;
            }

            var registory = turnModel.CellModifyRegistroy;
            // Cells already held by the registry are excluded, so a cell registered earlier in the
            // turn is not chosen again.
            var candidates = this.PreFilter(turnModel.Board.AllCells, skill.Region).Where(cell => !registory.ContainsCell(cell)).ToList();
            // The same seed feeds both target selection and GetFinalCellKind, so the choice of
            // cells and the resolved kind follow from one seed.
            var randomSeed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
            var targets = method.Value(candidates, this.Filters, skill.Location, skill.Region, randomSeed);

            targets.ToList().ForEach(cell =>
            {
                if (cell == null)
                {
                    Debug.LogError("cell is null"); return;
                }
                if (this._modifyTo == null)
                {
                    Debug.LogError("_modifyTo is null"); return;
                }

                // The configured kind can resolve differently per cell, so the checks below use
                // the resolved kind, not _modifyTo.
                var finalModifyTo = _modifyTo.GetFinalCellKind(cell, skill.Region, randomSeed);
                if (finalModifyTo == null)
                {
                    Debug.LogError("finalModifyTo is null"); return;
                }
                // Self-only kinds keep the skill's region, enemy-only kinds use the inverted
                // region, and any other kind applies to both sides.
                Region region = finalModifyTo.IsSelfOnly ? skill.Region
                                                        : finalModifyTo.IsEnemyOnly
                                                            ? BattleUtils.InvertRegion(skill.Region)
                                                            : Region.BOTH;
                // Character-buff and tribe kinds register by Tribe, special cells register by
                // SpecialCellType, and empty registers with no kind. A resolved kind that fits
                // none of these is skipped without a log.
                if (finalModifyTo.IsCharaBuff || finalModifyTo.IsGod || finalModifyTo.IsDemon || finalModifyTo.IsDragon)
                {
                    registory.RegisterModification(skill, cell, finalModifyTo.Tribe, region);
                }
                else if (finalModifyTo.IsDmgA || finalModifyTo.IsDmgB || finalModifyTo.IsHeal || finalModifyTo.IsSAvoid || finalModifyTo.IsQuestion)
                {
                    registory.RegisterModification(skill, cell, finalModifyTo.SpecialCellType, region);
                }
                else if (finalModifyTo.IsEmpty)
                {
                    registory.RegisterModification(skill, cell);
                }
            });

            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as CellModifier;
            return (e != null && e.Type == this.Type);
        }
    }

}
