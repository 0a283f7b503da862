/*
 * Prevent and lock controls for a view. The prevent steps run as coroutines, and Lock shows an
 * icon by default.
 */
using System.Collections;

namespace BraleZo.ReversiD.Views
{
    public interface ICanPrevent
    {
        IEnumerator EternalPrevent();

        IEnumerator Prevent();

        IEnumerator UnPrevent();

        bool IsLock { get; }

        void Lock(bool useIcon = true);

        void UnLock();
    }
}
