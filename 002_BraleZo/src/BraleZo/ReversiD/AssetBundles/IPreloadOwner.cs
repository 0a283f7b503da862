/*
 * Declares one coroutine-style preload step that an owner supplies.
 */
using System.Collections;

namespace BraleZo.ReversiD.AssetBundles
{
    public interface IPreloadOwner
    {
        IEnumerator Preload();
    }
}
