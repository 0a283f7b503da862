/*
 * A persistent singleton whose ReceivedMemoryWarning logs the warning text and unloads unused
 * assets; duplicate instances destroy their own GameObject.
 */
using UnityEngine;


namespace BraleZo.ReversiD.Services
{
	public class MemoryManager : MonoBehaviour
	{
		static MemoryManager mInstance;

		protected void Awake()
		{
			if (mInstance != null)
			{
				Destroy(gameObject);
				return;
			}

			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}

		void ReceivedMemoryWarning(string message)
		{
			Debug.LogWarning("Memory warning = " + message);
			Resources.UnloadUnusedAssets();
		}
	}
}
