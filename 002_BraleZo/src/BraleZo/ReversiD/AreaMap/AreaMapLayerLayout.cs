/*
 * Asset-menu data holding a layer's width and order values, read when the map's layers are built.
 */
using UnityEngine;

namespace BraleZo.ReversiD.AreaMap
{
    [System.Serializable, CreateAssetMenu]
    public class AreaMapLayerLayout : ScriptableObject
    {
        [SerializeField]
        public int width;
        [SerializeField]
        public int order;
    }
}
