/*
 * Damage display that extends IDisplay. It switches between poison, heal and drain looks, manages
 * one optional label, adds protection, holds one expression per ExpressionType, and moves to the
 * HP bar.
 */
using System.Collections;

namespace BraleZo.ReversiD.Views
{
    public interface IDamageDisplay : IDisplay
    {
        IEnumerator PoisonToHeal();

        IEnumerator HealToPoison();

        IEnumerator DrainToPoison();

        bool HasLabel { get; }

        void AddLabel(IDisplay label, string labelName);

        void RemoveLabel();

        IEnumerator Show_Label();

        IEnumerator HideLabel();

        void AddProtection(float protection);

        bool HasExpression(ExpressionType exprType);

        IExpression AddExpression(ExpressionType exprType);

        IExpression GetExpression(ExpressionType exprType);

        /// <summary>
        /// Both arguments are optional, so a bare call uses a delay of 0 and a count of 0.
        /// </summary>
        IEnumerator GoToHPBar(float delay = 0, int count = 0);

        bool IsLastDisplay { get; set; }
    }
}
