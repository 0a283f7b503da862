/*
 * Holds one cache entry: its key, the time it was stored and the data.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Caches
{
	public class APICacheInfo
	{
		public string Key;
		public double CachedTime;
		public object CachedData;
	}
}
