/*
 * Expression kinds: bonus, penalty, or ANY for either.
 */
namespace BraleZo.ReversiD.Views
{
    public enum ExpressionType
    {
        BONUS,
        PENALTY,
        ANY
    }
}
