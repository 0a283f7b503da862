/*
 * Tuning values for back-stage piece animation. They are loaded from the Jsons/bspieceanim text
 * resource on the first read of Instance and then cached. If the resource is missing, an error is
 * logged and the default struct is cached, so later reads do not retry the load.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
	public struct BackStagePieceAnimationParams
	{
		[Newtonsoft.Json.JsonIgnore]
		private static BackStagePieceAnimationParams instance;
		[Newtonsoft.Json.JsonIgnore]
		public static bool isInitialized;

		[Newtonsoft.Json.JsonIgnore]
		public static BackStagePieceAnimationParams Instance
		{
			get
			{
				if (isInitialized)
				{
					return instance;
				}
				else
				{
					string path = "Jsons/bspieceanim";
					TextAsset jsonAsset = Resources.Load(path) as TextAsset;
					if (jsonAsset == null)
					{
						Debug.LogError(string.Format("{0}のロードに失敗", path));
						instance = default(BackStagePieceAnimationParams);
					}
					else
					{
						instance = ReversidUtils.DeSerialize<BackStagePieceAnimationParams>(jsonAsset.text);
					}

					isInitialized = true;
					return instance;
				}
			}
		}

		public float AppearGraduation;
		public float Zoom;
		public float Zoom_time_up;
		public float Zoom_time_down;
		public Vector2 Loc_begin_offset;
		public Vector2 Loc_top_offset;
		public float Time_up;
		public float Time_down;
		public float Falldown_wait;
	}
}
