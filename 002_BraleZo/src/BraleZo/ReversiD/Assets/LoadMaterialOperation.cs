/*
 * Three asynchronous operations resolve a named material, each polled by the shared operation base
 * through IsDone, OnUpdate and OnUpdateEnd. The base operation is used for a material that is
 * already cached or being downloaded: it waits until MaterialManager's cache holds the material.
 * The full variant waits on an asset-bundle texture request, and the web variant waits on a WWW
 * download. Once either finishes, it builds the material through MaterialManager.CreateMaterial
 * and records any error in m_Error.
 */
using pumpkin.swf;
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets {

    public class LoadMaterialOperation : AssetAsyncOperation
    {
        public LoadMaterialOperation( string materialName, Material loadedMaterial = null )
        {
            this.materialName = materialName;
            this.loadedMaterial = loadedMaterial;
        }

        public string materialName { get; protected set; }
        public Material loadedMaterial { get; protected set; }

        protected override bool IsDone()
        {
            // Done only once a material is present. An operation created with a material that is
            // already cached completes at its first check.
            return loadedMaterial != null;
        }

        protected override void OnUpdate()
        {
            // Polls the shared cache on each update. The value stays null until MaterialManager's
            // finished handler stores the material or an error for this name.
            loadedMaterial = MaterialManager.GetLoadedMaterial( materialName, out m_Error );
        }

        public Material GetMaterial()
        {
            return loadedMaterial;
        }
    }

    public class LoadMaterialOperationFull : LoadMaterialOperation
    {
        AssetBundleLoadAssetOperation m_TextureRequest;
        public LoadMaterialOperationFull( string materialName, AssetBundleLoadAssetOperation textureRequest )
            : base( materialName )
        {
            m_TextureRequest = textureRequest;
        }

        protected override bool IsDone()
        {
            // Completion follows the texture request alone, since OnUpdate does nothing here.
            return !m_TextureRequest.keepWaiting;
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnUpdateEnd()
        {
            m_Error = m_TextureRequest.error;
            if( m_Error == null )
            {
                // The material is built only when the texture request reported no error. On
                // failure loadedMaterial stays null and m_Error carries the reason.
                loadedMaterial = MaterialManager.CreateMaterial( m_TextureRequest.GetAsset<Texture2D>() );
            }
        }
    }


    #region WWWタイプの処理
    public class LoadMaterialFromWebOperation : LoadMaterialOperation
    {
        private WWW m_WWW;

        public LoadMaterialFromWebOperation( string materialName, WWW www )
            : base( materialName )
        {
            m_WWW = www;
        }

        protected override bool IsDone()
        {
            // Completion follows the WWW download only.
            return m_WWW.isDone;
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnUpdateEnd()
        {
            // An empty error string counts as success, so m_Error is set only for a non-empty WWW
            // error.
            if( !string.IsNullOrEmpty( m_WWW.error ) )
            {
                m_Error = m_WWW.error;
            }

            if( m_Error == null )
            {
                loadedMaterial = MaterialManager.CreateMaterial( m_WWW.texture );
            }
            // The WWW is disposed after the texture has been handed to CreateMaterial, and the
            // field is cleared so it is not used again.
            m_WWW.Dispose();
            m_WWW = null;
        }
    }
    #endregion
}
