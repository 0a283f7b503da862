/*
 * Keeps the pending stamp position changes for subclasses and saves them. An empty change map only
 * pops the screen. Otherwise the scene is locked while a stamp save request is sent. On success it
 * unlocks and pops; on failure it unlocks and shows an API error alert.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
	public abstract class AbstractStampChangeViewController : AppViewController
	{
		/// <summary>
		/// Keyed by stamp and filled by subclasses before they call SaveOrderedStampIndexes, which
		/// sends the whole map in one request.
		/// </summary>
		protected Dictionary<StampModel, int[]> mOrderedIndexes = new Dictionary<StampModel, int[]>();
		protected StampSetModel mStampSet;

		public AbstractStampChangeViewController(DisplayObjectContainer container, StampSetModel stampset) : base(container)
		{
			mStampSet = stampset;
		}

		protected virtual void SaveOrderedStampIndexes()
		{
			// 変更する必要がない場合
			if(mOrderedIndexes.Count == 0)
			{
				NavigationController.PopViewController();
				return;
			}

			// 保存処理
			MainScene.Instance.Lock();
			var api = new StampSaveAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, stampSet)=>{
				MainScene.Instance.Unlock();
				NavigationController.PopViewController();
			}, (sender, apiError)=>{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
			});
			api.Send(mStampSet, mOrderedIndexes);
		}
	}
}
