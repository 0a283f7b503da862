/*
 * Loads and shows the shop top screen, and keeps it in step with the user's coins and sale list.
 * Each Appear locks the scene and starts a serial routine. The first routine checks assets, the
 * login bonus and news, loads the shop and gacha SWF bundles and fetches the shop status. Later
 * routines only fetch the shop status again. When the routine completes, the scene is unlocked,
 * PvP is connected and the top view is rebuilt from mShopStatus. Disappear saves the scroll
 * position and removes the view. The user data event updates coins and sale data while the
 * controller lives.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
	public class ShopTopViewController : AppViewController
	{
		/// <summary>
		/// Stays false until one routine finishes; after that, each Appear runs only the shorter
		/// status refresh.
		/// </summary>
		private bool mIsCompletedAppearTask;
		/// <summary>
		/// AddTopView restores this position; it stays float.MaxValue until a Disappear records the
		/// view's real scroll position.
		/// </summary>
		private float mScrollY = float.MaxValue;
		private MutableShopStatusModel mShopStatus;
		private ShopTopView mTopView_mc;

		public ShopTopViewController(AppDisplayObjectContainer container) : base(container)
		{
			Content = Content.SHOP_TOP;
			Title = "ショップ";

			// Unsubscribed again in Destroy. Updates can arrive while no top view exists, and the
			// update helpers then return early.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			ReadyToContent();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			if(mTopView_mc != null)
			{
				// Read before RemoveTopView so the next Appear rebuilds the view at the same
				// scroll position.
				mScrollY = mTopView_mc.GetScrollY();
			}
			RemoveTopView();
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			RemoveTopView();
			base.Destroy();
		}

		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.SHOP;
		}

		private void ReadyToContent()
		{
			// Runs only after every step of the routine has finished, so mShopStatus is set before
			// AddTopView builds from it.
			StartAppearTask(()=>{
				MainScene.Instance.Unlock();
				ConnectPvP();
				AddTopView();
			});
		}

		private void Retry()
		{
			StopAppearTask();
			ReadyToContent();
		}

		private void StartAppearTask(Action completeCallback)
		{
			// The completion callback or an API error alert unlocks the scene again.
			MainScene.Instance.Lock(true);
			// Any earlier routine is stopped first, so a Retry or a repeated Appear starts a fresh
			// one.
			StopAppearTask();
			if(mIsCompletedAppearTask)
			{
				mAppearTask = CreateUpdateTask(completeCallback);
			}
			else
			{
				mAppearTask = CreateAppearTask(completeCallback);
			}
			UnityUtils.StartCoroutine(mAppearTask);
		}

		private Routine CreateAppearTask(Action completeCallback)
		{
			// The steps run one after another. The shop status is fetched only after both SWF
			// bundles load, and the flag is set before the callback runs.
			return Routine.Serial(CheckAssetLastModified(),
				CheckLoginBonus(),
				CheckNews(true),
				LoadSwfBundles(LinkageSWF.SHOP, LinkageSWF.GACHA),
				RetrieveShopStatus(),
				Routine.Func(() =>
				{
					mIsCompletedAppearTask = true;
					completeCallback();
				}));
		}

		private Routine CreateUpdateTask(Action completeCallback)
		{
			return Routine.Serial(
				RetrieveShopStatus(),
				Routine.Func(() =>
				{
					mIsCompletedAppearTask = true;
					completeCallback();
				}));
		}

		private IEnumerator RetrieveShopStatus()
		{
			// The coroutine yields each frame until the success callback clears this flag. On an
			// error the flag stays set, and the alert's Retry starts a new task.
			bool retrieving = true;
			var api = new ShopStatusAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, shopStatus)=>
			{
				mShopStatus = shopStatus;
				// In maintenance the "GACHA_LIST" and "VS_CPU" cache entries are dropped, so they
				// are fetched again later.
				if(mShopStatus.Status.IsMaintenance)
				{
					ClearAPICaches();
				}
				retrieving = false;
			}, (sender, apiError)=>{
				MainScene.Instance.Unlock();
				// Closing the alert calls Retry, which picks the appear task or the update task
				// according to mIsCompletedAppearTask.
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index)=>{
					Retry();
				});
			});
			api.Send();
			while(retrieving)
			{
				yield return null;
			}
		}

		private void AddTopView()
		{
			// Removing the old view first lets this run again, as after a special pack purchase,
			// without stacking two views.
			RemoveTopView();
			mTopView_mc = new ShopTopView(mShopStatus, PushShopContentViewController, PresentSpecialPackViewController);
			mView_mc.addChild(mTopView_mc);
			mTopView_mc.ScrollTo(mScrollY);
			mTopView_mc.SetHeaderButtonCallbacks(()=>{
				PresentModalPurchaseController(false, connectLiveServerOnDestroy:true);
			}, ()=>{
				// After the box slot action finishes, PvP is connected again whatever the success
				// value is.
				UseAddMaxBoxSlot(null, success=>{
					ConnectPvP();
				});
			});
			UpdateStartPieceSaleDisplay();
			UpdateCoinCounts();
		}

		private void RemoveTopView()
		{
			if(mTopView_mc != null)
			{
				mTopView_mc.Destroy();
				mView_mc.removeChild(mTopView_mc);
				mTopView_mc = null;
			}
		}

		private void UpdateStartPieceSaleDisplay()
		{
			if(mTopView_mc == null)
			{
				return;
			}
			mTopView_mc.UpdateStarPieceSaleEnabled();
		}

		private void UpdateCoinCounts()
		{
			if(mTopView_mc == null)
			{
				return;
			}
			mTopView_mc.UpdateCoinCounts(UserManager.Instance.User.ReverseCoin, UserManager.Instance.User.BattleCoin);
		}

		private void PresentSpecialPackViewController(ImmutablePurchaseSaleModel saleProduct)
		{
			// When the modal closes after a purchase, the top view is rebuilt. The screen then
			// jumps to the tab content that the modal returned.
			PresentModalPurchaseController(true, connectLiveServerOnDestroy:true, saleProduct:saleProduct, destinationContent:Content.PURCHASE_SPECIAL_PACK, closeCallback:(purchased, toContent)=>{
				if(purchased)
				{
					AddTopView();
				}
				MainSceneHelper.JumpToTabContent(toContent);
			});
		}

		private void PushShopContentViewController(Content content)
		{
			// Each shop section gets a new controller on the shared container and is pushed onto
			// the navigation stack.
			AppViewController viewController = null;
			switch(content)
			{
			case Content.SHOP_REVERSE_COIN_CARD:
				viewController = new ReverseCoinShopCardViewController(mContainer_mc);
				break;
			case Content.SHOP_REVERSE_COIN_EVOITEM:
				viewController = new ShopEvoItemViewController(mContainer_mc);
				break;
			case Content.SHOP_REVERSE_COIN_EVENT:
				viewController = new ShopPurchasableEventViewController(mContainer_mc);
				break;
			case Content.SHOP_BATTLE_COIN_CARD:
				viewController = new BattleCoinShopCardViewController(mContainer_mc);
				break;
			default:
				UnityEngine.Debug.LogError("Invalid Content: " + content);
				break;
			}

			NavigationController.PushViewController(viewController);
		}

		private void ClearAPICaches()
		{
			APICacheTable.Unset("GACHA_LIST");
			APICacheTable.Unset("VS_CPU");
		}

		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			// Purchase sync data carries a new sale list. Caches are cleared, the list is swapped
			// into mShopStatus and the star piece sale display is refreshed. Coin counts refresh
			// on every update.
			if(args.PurchaseSyncData != null)
			{
				ClearAPICaches();
				ImmutablePurchaseSaleListModel newSaleList = args.PurchaseSyncData.NewSaleList;
				mShopStatus.ChangePurchaseSaleList(newSaleList);
				UpdateStartPieceSaleDisplay();
			}
			UpdateCoinCounts();
		}
	}
}
