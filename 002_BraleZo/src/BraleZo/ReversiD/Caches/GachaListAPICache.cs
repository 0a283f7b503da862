/*
 * Caches the gacha list for 300000 ms (5 minutes). On top of the base expiry, Required discards
 * the cache whenever the cached list reports a gacha ending soon for the argument 5. The request
 * uses the user session and ends in Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Caches
{
	public sealed class	GachaListAPICache : APICache<MutableGachaListModel>
	{
//Constants:

		public const string KEY			= "GACHA_LIST";

//Public Methods:

		public	GachaListAPICache() : base()
		{
			mAPIKey			= KEY;
			// 5分ごとに更新
			mCacheInterval	= 300000.0d; // 60000 = 1min
		}

		protected sealed override void Retrieve()
		{
			GachaListAPI	api		= new GachaListAPI( UserManager.Instance.Session );

			api.RegisterCallback
			(
				(sender, list) =>
				{
					Success( list );
				},
				(sender, apiError) =>
				{
					Fail( apiError );
				}
			);
			api.Send();
		}

		protected sealed override bool Required()
		{
			// The soon-ending check runs only on cached data. Without a cache, base.Required
			// already returns true.
			if( HasCache )
			{
				MutableGachaListModel list = ( MutableGachaListModel )CachedData;
				if( list != null && list.IsExistSoonEndGacha( 5 ) )
				{
					UnityEngine.Debug.LogWarning( "もうすぐ終了のガチャが存在するのでキャッシュは無効" );
					return true;
				}
			}
			return base.Required();
		}
	}
}
