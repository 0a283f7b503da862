/*
 * Caches the news reply as raw JSON. Its interval is 0, so any elapsed time above zero expires the
 * entry and nearly every Retrieve calls the API again.
 */
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Caches;

namespace BraleZo.ReversiD.Caches
{
	public sealed class GetNewsAPICache : APICache<JSONNode>
	{
		public const string KEY		= "NEWS_UPDATE";
		public GetNewsAPICache()
		{
			mAPIKey			= KEY;
			// 常に読み込み
			mCacheInterval	= 0f;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			GetNewsAPI api	= new GetNewsAPI();
			api.RegisterCallback(
					( sender, node ) => {
						Success( node );
					},
					( sender, apiError ) => {
						Fail( apiError );
					}
				);
			api.Send();
		}	
	}
}
