/*
 * Star piece purchase screen built on AbstractPurchaseViewController with the STAR_PIECE payment
 * type and no sale product. It adds the product list view, routing row selection to Purchase,
 * detail buttons to the web view and close to Dismiss. After a successful purchase, it shows the
 * star piece purchased alert after the base handling.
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
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 購入 - ご褒美コイン
    /// </summary>
    public class PurchaseVCViewController : AbstractPurchaseViewController 
    {

        /// <summary>
        /// Passes null where PurchaseSpecialPackViewController passes its sale product, so the
        /// title is a fixed string instead of a product name.
        /// </summary>
        public PurchaseVCViewController(DisplayObjectContainer container, bool dismissOnPurchased, Action<bool> dismissCallback) 
            : base(container, PaymentType.STAR_PIECE, null, dismissOnPurchased, dismissCallback)
        {
            Content = Content.PURCHASE_STAR_PIECE;

            Title = "星のかけら購入";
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
            base.Destroy();
        }
	
        /// <summary>
        /// 購入対応リスト追加
        /// </summary>
        protected override void AddListView()
        {
            base.AddListView();
            // A null movie clip is passed where the special pack screen passes its pack clip; the
            // three callbacks are wired the same way.
            mProductListView_mc = new PurchaseProductListView(mProductList, mAgeRange, null, (int selectedIndex) =>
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

        /// <summary>
        /// 購入対応リスト削除
        /// </summary>
        protected override void RemoveListView()
        {
            base.RemoveListView();
        }
        
       #region Sakashoによる課金成立後処理
       /// <summary>
       /// 購入に成功した場合
       /// </summary>
		protected override void OnPurchaseSuccess(ImmutablePurchaseSyncModel syncDaya)
		{
			// The base handling runs before the alert, and the alert gets null instead of the sync
			// data's result messages.
			base.OnPurchaseSuccess(syncDaya);
			// 星のかけら購入のアラート
			ShowStarPiecePurchasedAlert(null);
		}
		#endregion Sakashoによる課金成立後処理
    }
}
