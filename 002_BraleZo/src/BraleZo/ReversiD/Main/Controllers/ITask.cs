/*
 * Task that runs by stepping through the IEnumerator that Execute returns.
 */
using System.Collections;

namespace BraleZo.ReversiD.Main.Controllers
{
    interface ITask
    {
        IEnumerator Execute();
    }
}
