/*
 * Checks a list of bundles by handing out one AssetBundleSearchAssetOperation at a time from
 * GetNext, consuming the list as it goes. The progress total is the initial list length; each
 * name, including a skipped null, counts one toward it.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Assets
{
	public class AssetBundleSearchAssetsOperation : ParallelOperation
	{
		private List<string> m_AssetBundleNames;
		private bool         m_AutoUnload;

		public AssetBundleSearchAssetsOperation(List<string> assetBundleNames, bool autoUnload = false)
			: base(4)
		{
			// Stored by reference and emptied by GetNext, so the caller's list is modified.
			m_AssetBundleNames = assetBundleNames;
			m_AutoUnload       = autoUnload;
			m_ProgressTotal    = m_AssetBundleNames.Count;
		}

		protected override AssetAsyncOperation GetNext(out int rate)
		{
			rate = 1;
			AssetBundleSearchAssetOperation nextOperation = null;

			// i is never advanced because RemoveAt shifts the next name into slot 0. For ["a",
			// null, "b"] the first call returns the search for "a", the next counts the null as
			// completed and returns "b", and a call on the empty list returns null.
			for (var i = 0; i < m_AssetBundleNames.Count; )
			{
				var current = m_AssetBundleNames[i];
				m_AssetBundleNames.RemoveAt(i);
				if (current == null)
				{
					// ファイル名が空の場合は存在しないものと扱います
					m_Completed += rate;
				}
				else
				{
					// A null asset name is passed, so only the bundle itself is checked.
					nextOperation = AssetBundleManager.SearchAssetAsync(current, null, m_AutoUnload, false);
					break;
				}
			}

			return nextOperation;
		}
	}
}
