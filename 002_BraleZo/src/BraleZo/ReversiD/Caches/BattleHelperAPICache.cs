/*
 * Caches the battle helper list under one fixed key. Entries refresh after 120000 ms (2 minutes).
 * Retrieve sends the request with the user session and routes the reply to Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;


namespace BraleZo.ReversiD.Caches
{
	/// <summary>
	/// Battle helper list API cache.
	/// </summary>
	public class BattleHelperAPICache : APICache<ImmutableBattleHelperListModel>
	{
		public const string		KEY 		= "BATTLE_HEPLER";
		public BattleHelperAPICache()
		{
			mAPIKey			= KEY;
			mCacheInterval	= 120000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			BattleHelperAPI api	= new BattleHelperAPI( UserManager.Instance.Session );
			api.RegisterCallback( 
					( sender, helpers ) => {
						Success( helpers );
					},
					( sender, apiError ) => {
						Fail( apiError );
					}
				);
			api.Send();
		}
	}
}
