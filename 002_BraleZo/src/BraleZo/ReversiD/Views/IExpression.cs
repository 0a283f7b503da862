/*
 * Numeric expression with a Value that animates upward or scales toward a target multiplier.
 */
using System.Collections;

namespace BraleZo.ReversiD.Views
{
    public interface IExpression
    {
        float Value { get; }

        IEnumerator Increment(bool initialVisible = true);

        IEnumerator Multiple(float dest = 1.0f, bool initialVisible = true);
    }
}
