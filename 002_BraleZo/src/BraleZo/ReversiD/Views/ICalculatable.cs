/*
 * Runs a calculation as a coroutine and reports whether it is still in progress.
 */
using System.Collections;

namespace BraleZo.ReversiD.Views
{
    public interface ICalculatable
    {
        IEnumerator Calc();

        bool IsCalcurating { get; }

    }
}
