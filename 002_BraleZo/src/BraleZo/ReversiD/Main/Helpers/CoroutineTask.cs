using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// A GameObject of its own that runs coroutines, so that they can be stopped together and end
    /// with it.
    /// </summary>
    public class CoroutineTask : MonoBehaviour
    {
        public static CoroutineTask Create(string name)
        {
            var go = new GameObject(name);
            return go.AddComponent<CoroutineTask>();
        }

        /// <summary>
        /// Stops its coroutines and destroys its GameObject.
        /// </summary>
        public void Destroy()
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }
    }
}
