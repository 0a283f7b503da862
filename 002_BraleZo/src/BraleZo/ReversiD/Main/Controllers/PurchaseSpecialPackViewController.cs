/*
 * Purchase screen for one sale pack, built on AbstractPurchaseViewController with the SPECIAL
 * payment type. The pack's own SWF is looked up from the sale product's asset bundle name. It
 * supplies the list view's movie clip and is unloaded in Destroy. After a successful purchase, the
 * base handling runs first. Then either the result messages from the sync data or a generic
 * purchased alert is shown, and both routes end in CompletePurchase.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.utils;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 購入 - セール パック
    /// </summary>
    public class PurchaseSpecialPackViewController : AbstractPurchaseViewController 
    {
        /// <summary>
        /// SWFパスと名称
        /// </summary>
        private String[] mSwfPathAndName;

        public PurchaseSpecialPackViewController(DisplayObjectContainer container, bool dismissOnPurchased, ImmutablePurchaseSaleModel saleProduct, Action<bool> dismissCallback) 
            : base(container, PaymentType.SPECIAL, saleProduct, dismissOnPurchased, dismissCallback)
        {
            Content = Content.PURCHASE_SPECIAL_PACK;
            // Title and the SWF lookup both read mTargetSaleProduct, so this constructor needs a
            // non-null sale product.
            Title = mTargetSaleProduct.ProductName;

            mSwfPathAndName = LinkageSWF.GetPackDetailPathAndSwfName(mTargetSaleProduct.AssetBundleName);
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }
        public override void Destroy()
        {
            // Unloads the same array that GetRequiredLinkageSWFName hands to the base class,
            // before base teardown runs.
            LinkageSWF.UnloadSwf(mSwfPathAndName, false);
            base.Destroy();
        }
	
        protected override String[] GetRequiredLinkageSWFName()
	    {
		    return mSwfPathAndName ;
	    }
	
	   protected override void AddListView()
		{
			base.AddListView();
			// The list uses the SpecialPackView clip from the pack SWF. A row selection goes to
			// Purchase, a detail button opens the web view, and the close action dismisses the
			// screen.
			mProductListView_mc = new PurchaseProductListView(mProductList, mAgeRange, LinkageSWF.CreateMovieClip(mSwfPathAndName, "SpecialPackView"), (int selectedIndex) =>
			{
				Purchase(selectedIndex);
			}, (int detailButtonIndex) =>
			{
				PresentWebViewController(detailButtonIndex);
			}, () =>
			{
				Dismiss();
			});
			mView_mc.addChild(mProductListView_mc);
		}
		
		protected override void RemoveListView()
		{
			base.RemoveListView();
		}
		
		#region Sakashoによる課金成立後処理
       /// <summary>
       /// 購入に成功した場合
       /// </summary>
		 protected override void OnPurchaseSuccess(ImmutablePurchaseSyncModel syncData)
		{
			// Base handling runs first; the pack-specific alert or message list follows.
			base.OnPurchaseSuccess(syncData);
			
			ShowSpecialPackPurchasedAlert(syncData.ResultMessageList);
		}
		
		/// <summary>
		/// 購入完了(はリザルトメッセージ経由で通知)
		/// </summary>
		protected void ShowSpecialPackPurchasedAlert(ResultMessageListModel messages)
		{
			// Result messages take priority: one or more messages replace the generic alert
			// entirely, while a null list or a count of zero falls through to it.
			if(messages != null && messages.MessageCount > 0)
			{
				PresentResultMessageListIfExists(messages);
				return;
			}
			
			// A missing target product passes a null name to the alert instead of throwing.
			string productName = mTargetSaleProduct != null ? mTargetSaleProduct.ProductName : null;
			AlertsFactory.CreateSpecialPackPurchased(mContainer_mc.stage, productName, (IAlert alert, int index) =>
                        	{
			CompletePurchase();
						});
	}

	/// <summary>
	/// 特別パックタイプのアイテムを獲得した際に表示されるリザルトメッセージ
	/// </summary>
	private void PresentResultMessageListIfExists(ResultMessageListModel messages)
	{
		// Only reached after the caller has checked that the list has messages.
		ResultMessagesViewController.Create(messages, (Content toContent) => {
			// The content picked in the result messages view is kept in ToContentOnDismiss before
			// CompletePurchase runs.
			ToContentOnDismiss = toContent;
			CompletePurchase();
		});
	}
	#endregion Sakashoによる課金成立後処理
    }
}
