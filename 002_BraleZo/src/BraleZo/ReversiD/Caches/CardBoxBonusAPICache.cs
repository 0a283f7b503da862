/*
 * Caches the card box bonus under a fixed key for 300000 ms (5 minutes). The request is built
 * without passing a session. Its reply goes to Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Caches
{
	public sealed class CardBoxBonusAPICache : APICache<MutableCardBoxBonusModel>
	{
		public const string KEY			= "CARD_BOX_BONUS";
		public CardBoxBonusAPICache()
		{
			mAPIKey			= KEY;
			// 5min ごとに更新
			mCacheInterval	= 300000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			CardBoxBonusAPI api	= new CardBoxBonusAPI();
			api.RegisterCallback(
					( sender, bonus ) => {
						Success( bonus );
					},
					( sender, apiError ) => {
						Fail( apiError );
					}
				);
			api.Send();
		}	
	}
}
