/*
 * Checks whether a bundle loaded through AssetBundleManager contains a named asset. OnUpdate polls
 * the manager until the bundle is available, then OnUpdateEnd records the answer in success and
 * optionally unloads the bundle; an empty asset name makes the check only about the bundle being
 * loaded.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Assets
{
    public class AssetBundleSearchAssetOperation : AssetAsyncOperation
    {
	    private string m_AssetBundleName;
        private string m_AssetName;
	    private AssetBundle m_AssetBundle;
        private bool m_AutoUnload;

        public AssetBundleSearchAssetOperation(string bundleName, string assetName, bool autoUnload)
        {
	        m_AssetBundleName = bundleName;
	        m_AssetName       = assetName;
	        m_AutoUnload      = autoUnload;
	    }

	    /// <summary>
	    /// False until the bundle is found and the check passes.
	    /// </summary>
	    public bool success { get; private set; }

        protected override bool IsDone()
		{
            return m_AssetBundle != null;
        }

        protected override void OnUpdate()
        {
            m_AssetBundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_Error, false);
        }

        protected override void OnUpdateEnd()
        {
            if(m_AssetBundle == null)
            {
                return;
            }

	        // Name "icon" in a bundle holding it gives true; a null or empty name gives true
	        // whenever the bundle loaded.
	        success = string.IsNullOrEmpty(m_AssetName) || m_AssetBundle.Contains(m_AssetName);

	        if(m_AutoUnload)
	        {
		        AssetBundleManager.UnloadAssetBundle(m_AssetBundleName, false);
            }
        }
    }
}
