/*
 * Caches the asset update reply as raw JSON under a fixed key for 120000 ms (2 minutes). The
 * request is sent without a session, and its reply goes to Success or Fail.
 */
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Caches;

namespace BraleZo.ReversiD.Caches
{
	public sealed class GetAssetUpdateAPICache : APICache<JSONNode>
	{
		public const string KEY		= "GET_ASSET_UPDATE";
		public GetAssetUpdateAPICache()
		{
			mAPIKey			= KEY;
			// とりあえず 2m
			mCacheInterval	= 120000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			GetAssetUpdateAPI api	= new GetAssetUpdateAPI();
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
