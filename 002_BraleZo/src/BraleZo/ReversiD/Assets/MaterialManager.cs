/*
 * Caches materials built from textures, keyed by name, and reference-counts them so repeated loads
 * share one Material. A load either reuses a cached or downloading entry through a polling
 * operation, or starts a texture download and marks the name as downloading. When any
 * LoadMaterialOperation finishes, the finished listener moves the name into the loaded cache or
 * the error table. Unloading decrements the count and destroys the material at zero. Initialize
 * must run before loads so that the listener and TextureManager exist.
 */
using pumpkin.swf;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets {
    /**
     * マテリアル管理
     * ManageしたいTextureは、
     * [Assets/FilmSourrce/BitmapClasses]以下のTextureをSwfスキンとして使用する際に必要なので、
     * PHUの資材ダウンロード時にAsset Bundle化するように！
     */
    public class MaterialManager : MonoBehaviour
    {
        // Downloading
        internal static List<string> m_DownloadingMaterials = new List<string>();
        /// <summary>
        /// Materials whose loading has finished, keyed by asset-bundle name plus "_" plus asset
        /// name, or by URL for web loads.
        /// </summary>
        internal static Dictionary<string, Material> m_LoadedMaterials = new Dictionary<string, Material>();
        /// <summary>
        /// Number of load requests per name. Set to 1 by a new download and incremented by each
        /// reuse.
        /// </summary>
        internal static Dictionary<string, int> m_ReferencedCounts = new Dictionary<string, int>();
        /// <summary>
        /// The last load error per name. GetLoadedMaterial reports it ahead of any cached material,
        /// and a new download clears it.
        /// </summary>
        internal static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
        
        
        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
        {
            // Creates TextureManager only if none exists, because CreateMaterial needs its base
            // bitmap shader.
            if( TextureManager.instance == null )
            {
                new TextureManager();
            }
            // Without this listener, finished operations would never move into the cache, and
            // polling operations would wait forever.
            AssetOperationManager.AddFinishedEventListener<LoadMaterialOperation>( OnLoadMaterialOperationFinished );
        }

        // マテリアルの作成
        internal static Material CreateMaterial( Texture2D texture )
        {
            // Every material shares the base bitmap shader, with only the main texture differing.
            var material = new Material( TextureManager.baseBitmapShader );
            material.mainTexture = texture;
            return material;
        }

        public static Material GetLoadedMaterial( string materialName, out string error )
        {
            // A recorded error takes priority: it returns null with the error even if a material
            // is also cached under the name.
            if( m_DownloadingErrors.TryGetValue( materialName, out error ) )
            {
                return null;
            }

            Material material = null;
            m_LoadedMaterials.TryGetValue( materialName, out material );
            return material;
        }

        public static LoadMaterialOperation LoadMaterialAsync( string assetBundleName, string assetName )
        {
            // For example, bundle ui and asset icon produce the key ui_icon, which
            // UnloadMaterial(bundle, asset) builds the same way.
            string materialName = assetBundleName + "_" + assetName;

            LoadMaterialOperation request = null;
            Material loadedMaterial = null;
            if( m_LoadedMaterials.TryGetValue( materialName, out loadedMaterial )
                || m_DownloadingMaterials.Contains( materialName ) )
            {
                request = new LoadMaterialOperation( materialName, loadedMaterial );
                // The material is reused or its download is pending, so only the count grows. The
                // operation gets the cached material, or null while the download is still running.
                m_ReferencedCounts[ materialName ]++;
            }
            else
            {
                // A previous failure is cleared so that the retry is not reported as failed at
                // once.
                if( m_DownloadingErrors.ContainsKey( materialName ) )
                {
                    m_DownloadingErrors.Remove( materialName );
                }

                // Starts the texture load and marks the name as downloading, so concurrent
                // requests for the same key reuse it instead of loading again.
                request = new LoadMaterialOperationFull( materialName, AssetBundleManager.LoadAssetAsync( assetBundleName, assetName, typeof( Texture2D ) ) );
                m_DownloadingMaterials.Add( materialName );
                m_ReferencedCounts[ materialName ] = 1;
            }

            return request;
        }

        public static LoadMaterialOperation LoadMaterialFromWebAsync( string url )
        {
            string materialName = url;

            LoadMaterialOperation request = null;
            Material loadedMaterial = null;
            if( m_LoadedMaterials.TryGetValue( materialName, out loadedMaterial )
                || m_DownloadingMaterials.Contains( materialName ) )
            {
                // Even on a cache hit this passes null, so the operation picks up the material
                // from the cache at its first update.
                request = new LoadMaterialOperation( materialName, null );
                m_ReferencedCounts[ materialName ]++;
            }
            else
            {
                m_DownloadingErrors.Remove( materialName );
                request = new LoadMaterialFromWebOperation( materialName, new WWW( url ) );
                m_DownloadingMaterials.Add( materialName );
                m_ReferencedCounts[ materialName ] = 1;
            }

            return request;
        }

        // Tilesetのマテリアル読み込みが終わると呼ばれる処理
        // キャッシュに登録、なければエラーログに登録
        static void OnLoadMaterialOperationFinished( AssetAsyncOperation operation )
        {
            // Fires for every finished LoadMaterialOperation, whether it is a reuse or a download.
            // A reuse writes back the material it read.
            LoadMaterialOperation request = operation as LoadMaterialOperation;
            string materialName = request.materialName;

            // ロード終了したのでキャッシュに登録
            if( request.error == null )
            {
                // On success the material is cached under its name. On failure the error is kept,
                // and GetLoadedMaterial keeps returning it until the next download.
                m_LoadedMaterials[ materialName ] = request.loadedMaterial;
            }
            else
            {
                m_DownloadingErrors[ materialName ] = request.error;
            }
            // Clears the downloading flag in both cases, so a later request starts a new load
            // instead of waiting.
            if( m_DownloadingMaterials.Contains( materialName ) )
            {
                m_DownloadingMaterials.Remove( materialName );
            }
        }

        // ファイル名指定
        public static void UnloadMaterial( string assetBundleName, string assetName )
        {
            string materialName = assetBundleName + "_" + assetName;
            UnloadMaterial( materialName );
        }

        public static void UnloadMaterial( string materialName, bool forced = false )
        {
            Material material;
            // Names that have not finished loading are ignored, so their reference counts are left
            // unchanged.
            if( !m_LoadedMaterials.TryGetValue( materialName, out material ) )
            {
                return;
            }
            // For example, a count of 2 becomes 1 and the material is kept, while a count of 1
            // becomes 0 and it is destroyed. Forced unloading sets the count straight to 0, and it
            // never goes negative.
            m_ReferencedCounts[ materialName ] = forced ? 0 : Mathf.Max( 0, --m_ReferencedCounts[ materialName ] );
            if( m_ReferencedCounts[ materialName ] == 0 )
            {
                Destroy( material );
                m_LoadedMaterials.Remove( materialName );
            }
        }

        // 読み込んだ全てのマテリアルを強制破棄して、メモリをクリア
        public static void UnloadAllMaterials()
        {
            // Tilesetのアンロード
            List<string> names = new List<string>( m_LoadedMaterials.Keys );
            // Works on a copy of the keys, because UnloadMaterial removes entries from the
            // dictionary during the loop.
            foreach( string name in names )
            {
                UnloadMaterial( name, true );
            }
            // Asks Unity to free assets that are no longer referenced, such as the textures of the
            // destroyed materials.
            Resources.UnloadUnusedAssets();
        }
    }
}
