/*
 * Caches CPU battle data under a fixed key for 300000 ms (5 minutes). Retrieve sends the request
 * with the user session, and its reply ends in Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Caches
{
	public class VsCpuAPICache : APICache<VsCpuModel>
	{
		public const string KEY			= "VS_CPU";
		public VsCpuAPICache()
		{
			mAPIKey			= KEY;
			// 5分ごとに更新
			mCacheInterval	= 300000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			VsCpuAPI api	= new VsCpuAPI( UserManager.Instance.Session );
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
