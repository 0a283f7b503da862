/*
 * Caches match info separately for each match ID, because the key is "BWMATCH" plus the ID.
 * Entries refresh after 300000 ms (5 minutes). Retrieve sends the match ID with the user session
 * and routes the reply to Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Caches
{
	public class BWMatchInfoAPICache : APICache<BWMatchInfoModel>
	{
		public const string KEY		= "BWMATCH";
		private string mBWMatchId;
		public BWMatchInfoAPICache( string bwMatchId )
		{
			mBWMatchId	= bwMatchId;
			mAPIKey			= KEY + mBWMatchId;
			// 5分ごとに更新
			mCacheInterval = 300000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			BWMatchInfoAPI api	= new BWMatchInfoAPI( UserManager.Instance.Session );
			api.RegisterCallback(
					( sender, data ) => {
						Success( data );
					},
					( sender, apiError ) => {
						Fail( apiError );
					}
				);
			api.Send( mBWMatchId );
		}	
	}
}
