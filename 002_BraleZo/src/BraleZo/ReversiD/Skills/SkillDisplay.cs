/*
 * Displays a skill's value on a board cell. The number style, skill type and damage type all come
 * from the skill ID via CommonDefinition, and a label with the skill's name and icon is attached.
 * EnhanceExpressions starts as an empty routine and is replaced by AddEnhance. Subclasses override
 * FxOnBoard and set HasOnBoardEffect to add board effects.
 */
using System.Collections;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

using UnityEngine;


namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// カードのスキル表示
    /// </summary>
    public class SkillDisplay : DamageDisplay, IHpBarEffector, ISkillDisplay
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cell">セル</param>
        /// <param name="skillID">スキルID</param>
        /// <param name="value">値</param>
        /// <param name="dest">対象のHpBar</param>
        /// <param name="reqHpSync">HpBarと同期するかどうか</param>
        /// <param name="range">表示範囲</param>
        public SkillDisplay(GameObject cell, string skillID, float value, HpBar dest, bool reqHpSync, Rect? range = null)
            : base(cell, CommonDefinition.SkillIdToStyle(skillID), CommonDefinition.SkillIdToSkillType(skillID), value, dest, CommonDefinition.SkillIdToDmgType(skillID), reqHpSync, range)
        {
            _skillID = skillID;

            SetSkillLabel(_skillID);

            // Starts empty so callers can always run EnhanceExpressions, even if AddEnhance is
            // never called.
            EnhanceExpressions = Routine2.Empty();
        }

        protected string _skillID;

        /// <summary>
        /// Variant with an explicit number style and no display range. Type and damage type still
        /// come from the skill ID.
        /// </summary>
        public SkillDisplay(GameObject cell, NumberStyle style, string skillID, float value, HpBar dest, bool reqHpSync)
            : base(cell, style, CommonDefinition.SkillIdToSkillType(skillID), value, dest, CommonDefinition.SkillIdToDmgType(skillID), reqHpSync)
        {
            _skillID = skillID;

            SetSkillLabel(_skillID);

            EnhanceExpressions = Routine2.Empty();
        }

        // override ;

        public bool HasOnBoardEffect { get; protected set; }

        protected override int ExpressionDispSize
        {
            get { return 80; }
        }

        public IEnumerator EnhanceExpressions { get; private set; }

        // method ;

        protected void SetSkillLabel(string skillID)
        {
            // The old label is removed first, so calling this again replaces the label instead of
            // stacking it.
            RemoveLabel();

            AddLabel(
                SkillDisplayFactory.CreateSkillNameAndIcon(
                    skillID,
                    SkillNameDisplayStyle.BOARD
                ),
                skillID
            );
        }

        public virtual IEnumerator FxOnBoard(IEnumerator callback)
        {
            // By default there is no board effect, and the callback is not run here.
            return Routine.Empty();
        }

        public virtual void AddEnhance(float enhance)
        {
            // Each call replaces the previous routine. It multiplies the bonus expression by
            // enhance, and in parallel runs Calc after 0.1 seconds.
            EnhanceExpressions = Routine2.Parallel(
                AddExpression(ExpressionType.BONUS).Multiple(enhance, true),

                Routine2.Then(0.1f,
                    Calc()
                )
            );
        }
    }
}
