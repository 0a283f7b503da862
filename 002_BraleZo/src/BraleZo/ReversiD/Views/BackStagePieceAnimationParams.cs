/*
 * Holds tuning values for a piece animation, deserialized from the resource "Jsons/bspieceanim"
 * the first time Instance is read. The result is cached in a static field. If the resource is
 * missing, an error is logged and a default struct with all fields zero is used.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Views
{
    public struct BackStagePieceAnimationParams
    {
        [JsonIgnore]
        private static BackStagePieceAnimationParams instance;
        [JsonIgnore]
        public static bool isInitialized = false;

        public float AppearGraduation;
        public float Zoom;
        public float Zoom_time_up;
        public float Zoom_time_down;
        public Vector2 Loc_begin_offset;
        public Vector2 Loc_top_offset;
        public float Time_up;
        public float Time_down;
        public float Falldown_wait;

        [JsonIgnore]
        public static BackStagePieceAnimationParams Instance
        {
            get {
                // The flag is set even after a failed load, so the load is not retried; setting
                // the public flag back to false forces a reload. Being a struct, Instance hands
                // out copies, so callers cannot change the cached values.
                if(isInitialized == false) {
                    string path = "Jsons/bspieceanim";
                    TextAsset asset = Resources.Load(path) as TextAsset;
                    if(asset == null) {
                        Debug.LogError(string.Format("{0}のロードに失敗", path));
                        instance = new BackStagePieceAnimationParams();
                    } else {
                        instance = ReversidUtils.DeSerialize<BackStagePieceAnimationParams>(asset.text);
                    }
                    isInitialized = true;
                }
                return instance;
            }
        }
    }
}
