/*
 * Caches the top screen info under a fixed key for 60000 ms (1 minute). Retrieve sends the request
 * with the user session and routes its reply to Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Caches
{
	public class TopInfoAPICache : APICache<MutableTopInfoModel>
	{
		public const string KEY			= "TOP_INFO";
		public TopInfoAPICache()
		{
			mAPIKey			= KEY;
			mCacheInterval	= 60000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			TopInfoAPI api	= new TopInfoAPI( UserManager.Instance.Session );
			api.RegisterCallback(
					( sender, data ) => {
						Success( data );
					},
					( sender, apiError ) => {
						Fail( apiError );
					}
				);
			api.Send();
		}	
	}
}
