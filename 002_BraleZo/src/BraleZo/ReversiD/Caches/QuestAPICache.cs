/*
 * Caches quest data under a fixed key for 300000 ms (5 minutes). Retrieve sends the request with
 * the user session, and its reply ends in Success or Fail.
 */
using UnityEngine;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Caches
{
	public class QuestAPICache : APICache<QuestModel>
	{
		public const string KEY		= "QUEST";
		public QuestAPICache()
		{
			mAPIKey			= KEY;
			// 5分ごとに更新
			mCacheInterval	= 300000;// 60000 = 1min
		}
		protected override void Retrieve ()
		{
			QuestAPI api	= new QuestAPI( UserManager.Instance.Session );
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
