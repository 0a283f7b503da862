using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sprite = UnityEngine.Sprite;

namespace BraleZo.ReversiD.AreaMap
{
    // Xcel管理のデータ
    [System.Serializable]
    [CreateAssetMenu]
    public class AreaMapAreaLayout : ScriptableObject
    {
        public Env env;
        public int center;
        public Position labelPosition;
        public Sprite background;
        public LayerTextures[] layerTextures = new LayerTextures[] { };
        public ParticlePosition[] particles = new ParticlePosition[] { };

        public int GetId()
        {
            // The asset name must be a plain integer such as "12", otherwise int.Parse throws.
            return int.Parse(name);
        }
    }

    // リソースの配置位置
    [System.Serializable]
    public class Position
    {
        public int x;
        public int y;
    }

    // リソースの配置位置
    [System.Serializable]
    public class ParticlePosition
    {
        public GameObject particle;
        public Position position;
    }

    [System.Serializable]
    public class LayerTextures
    {
        public AreaMapLayerLayout layerLayout;
        public Texture2D[] textures;
    }

}
