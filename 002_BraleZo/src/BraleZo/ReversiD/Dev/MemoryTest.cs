/*
 * Shows a memory overlay on every GUI pass. It samples Mono and total allocated memory from the
 * Unity profiler and keeps the highest values seen as peaks. It prints used versus reserved size,
 * percent used and peak in whole megabytes, plus a garbage collection counter. The object survives
 * scene loads, so peaks and counts span the whole session.
 */
using UnityEngine;
using System;
using System.Text;

namespace BraleZo.ReversiD.Dev
{
	public class MemoryTest : MonoBehaviour
	{
		int gcCount = 0;
		float peakMono;
		float peakTotal;
		float lastCollectNum = 0;

		/// <summary>
		/// Bytes per megabyte, 1048576; for example 52428800 bytes prints as 50, since
		/// ToString("0") rounds to a whole number.
		/// </summary>
		float MB = 1024*1024;

		public void Start()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void OnGUI()
		{
			float mono = UnityEngine.Profiler.GetMonoUsedSize();
			float monoHeap = UnityEngine.Profiler.GetMonoHeapSize();
			peakMono = Mathf.Max(peakMono, mono);
			float total = UnityEngine.Profiler.GetTotalAllocatedMemory();
			float totalHeap = UnityEngine.Profiler.GetTotalReservedMemory();
			peakTotal = Mathf.Max(peakTotal, total);
			StringBuilder info = new StringBuilder();
			info.Append("Mono ");
			info.Append((mono / MB).ToString("0"));
			info.Append("mb / ");
			info.Append((monoHeap / MB).ToString("0"));
			info.Append("mb [");
			info.Append((mono / monoHeap * 100).ToString("0"));
			info.Append("%] Peak: ");
			info.Append((peakMono / MB).ToString("0"));
			info.Append("mb\n");
			info.Append("Total ");
			info.Append((total / MB).ToString("0"));
			info.Append("mb / ");
			info.Append((totalHeap / MB).ToString("0"));
			info.Append("mb [");
			info.Append((total / totalHeap * 100).ToString("0"));
			info.Append("%] Peak: ");
			info.Append((peakTotal / MB).ToString("0"));
			info.Append("mb\n");
			// gcCount grows by one per GUI pass in which the generation-0 collection count
			// changed, so several collections between two passes add only one.
			int gc = GC.CollectionCount(0);
			if (lastCollectNum != gc) {
				lastCollectNum = gc;
				gcCount++;
			}
			info.Append("GC.Collect Count: ");
			info.Append(gcCount);
			GUI.Box(new Rect(0, 40, Screen.width, 100), string.Empty);
			GUI.Label(new Rect(0, 40, Screen.width, 200), info.ToString());
		}
	}
}
