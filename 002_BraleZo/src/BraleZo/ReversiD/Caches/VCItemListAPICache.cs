/*
 * Caches the VC item list under a fixed key for 120000 ms (2 minutes). Retrieve sends the request
 * with the user session. Its reply goes to Success or Fail, as in the other APICache subclasses.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Caches
{
	/// <summary>
	/// Virtual C item list API cache.
	/// </summary>
	public class VCItemListAPICache : APICache<ImmutableVCItemListModel>
	{
		public const string KEY			= "VC_ITEM_LIST";
		public VCItemListAPICache()
		{
			mAPIKey			= KEY;
			mCacheInterval	= 120000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			VCItemListAPI api	= new VCItemListAPI( UserManager.Instance.Session );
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
