/*
 * Loads one asset, all assets, or an asset with its sub-assets from a bundle that
 * AssetBundleManager has already loaded. OnUpdate polls the manager until the bundle is available,
 * then starts exactly one async request chosen by m_LoadType; once m_Request is set it is never
 * restarted. Callers read the result through GetAsset or GetAssets, which unload the bundle when
 * autoUnload was requested.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Assets
{
    // Operation class for loading assets from an AssetBundle.
    public class AssetBundleLoadAssetOperation : AssetAsyncOperation
    {
	    protected string m_AssetBundleName;
        protected string m_AssetName;
	    protected Type m_Type;
        protected AssetBundleRequest m_Request;
        protected bool m_AutoUnload;
        protected LoadAssetType m_LoadType;

        /// <summary>
        /// No operation: the value a variable holds before its load is started.
        /// </summary>
        public const AssetBundleLoadAssetOperation Null = null;

        public AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type, LoadAssetType loadType, bool autoUnload)
        {
	        m_AssetBundleName = bundleName;
	        m_AssetName = assetName;
	        m_Type = type;
	        m_LoadType = loadType;
	        m_AutoUnload = autoUnload;
	    }

        protected override bool IsDone()
		{
            // Stays false while the bundle is not yet loaded, since no request exists until then.
            return m_Request != null && m_Request.isDone;
        }

        protected override void OnUpdate()
        {
            if (m_Request != null)
                return;

            // m_Error is overwritten on every poll with whatever the manager reports for this
            // bundle.
            var bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_Error, false);
            if (bundle == null)
                return;

            switch (m_LoadType)
            {
                case LoadAssetType.Asset:
                    m_Request = bundle.LoadAssetAsync(m_AssetName, m_Type);
                    break;
                case LoadAssetType.AllAssets:
                    m_Request = bundle.LoadAllAssetsAsync(m_Type);
                    break;
                case LoadAssetType.AssetWithSubAssets:
                    m_Request = bundle.LoadAssetWithSubAssetsAsync(m_AssetName, m_Type);
                    break;
            }
        }

        /// <summary>
        /// The loaded asset, or null while the load has not finished or when it is no T.
        /// </summary>
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            if (m_Request == null || !m_Request.isDone)
            {
                return null;
            }

            var asset = m_Request.asset as T;

            // The unload happens on every call once the request has finished, so with autoUnload
            // the result should be read only once.
            if (m_AutoUnload)
                AssetBundleManager.UnloadAssetBundle(m_AssetBundleName, false);

            return asset;
        }

        public T[] GetAssets<T>() where T : UnityEngine.Object
        {
            // Stays null and is returned as null when the request was never started or has not
            // finished; a warning is logged in both cases.
            T[] array = null;

            if (m_Request == null)
            {
                Debug.LogWarningFormat("AssetBundle「{0}」内の「{1}」タイプのAssetのロードが開始されていません Bundleのロードが未完了or失敗している？", m_AssetBundleName, typeof(T).Name);
            }
            else if (!m_Request.isDone)
            {
                Debug.LogWarningFormat("AssetBundle「{0}」内の「{1}」タイプのAssetのロードが未完了のため取得できません", m_AssetBundleName, typeof(T).Name);
            }
            else
            {
                var list = new List<T>();
                foreach (var obj in m_Request.allAssets)
                {
                    // Every loaded object must be a T, otherwise the cast throws
                    // InvalidCastException.
                    list.Add((T)obj);
                }
                array = list.ToArray();

                if (array.Length == 0)
                {
                    Debug.LogWarningFormat("AssetBundle「{0}」には「{1}」タイプのAssetが含まれていません", m_AssetBundleName, typeof(T).Name);
                }
            }

            // Runs on all three paths, including when the load never started.
            if (m_AutoUnload)
                AssetBundleManager.UnloadAssetBundle(m_AssetBundleName, false);

            return array;
        }
    }
}
