/*
 * Beginner-pack purchase screen built on the shared purchase controller. It sets the content and
 * title and names the beginner-pack SWF. It builds the product list view from a movie clip in that
 * SWF and wires three actions: select calls Purchase, the detail button opens the web view, and
 * close calls Dismiss. After a successful purchase it shows a completion alert, and closing that
 * alert calls CompletePurchase.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// ビギナーパック購入コントローラ
	/// </summary>
	public class PurchaseBeginnerPackViewController : AbstractPurchaseViewController
	{
		public PurchaseBeginnerPackViewController (DisplayObjectContainer container, bool dismissOnPurchased, Action<bool> dismissCallback) : 
			base (container, 20, null, dismissOnPurchased, dismissCallback)
		{
			this.Content = Content.PURCHASE_BEGINNER_PACK;
			
			this.Title = "初心者応援パック";
		}

		#region -xxxxxxxxxxxxxxxxxxxxxxxx ViewController
		
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
		}
		
		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

        public override void Destroy()
        {
            base.Destroy();
        }
		#endregion

		/// <summary>
		/// The same linkage set is used by AddListView to create the BeginnerPackView movie clip.
		/// </summary>
		protected override string[] GetRequiredLinkageSWFName ()
		{
            return LinkageSWF.BEGINNER_PACK;
		}

		#region 商品リスト

		protected override void AddListView ()
		{
			// スーパークラスの処理実行
			base.AddListView ();

            // Created after base.AddListView, using the product list and age range held by the
            // base class.
            mProductListView_mc = new PurchaseProductListView(mProductList, mAgeRange, 
                                                        LinkageSWF.CreateMovieClip(
                                                        LinkageSWF.BEGINNER_PACK, "BeginnerPackView"),
			                                        (selectedIndex) => {
				Purchase(selectedIndex);
			}, (detailButtonIndex) => {
				PresentWebViewController(detailButtonIndex);
			}, () => {
            	Dismiss();
            });
			mView_mc.addChild(mProductListView_mc);
		}
		
		protected override void RemoveListView ()
		{
			// 親クラスの処理実行
			base.RemoveListView ();
		}
		
		#endregion

		#region 購入
		
		/// <summary>
		/// Base handling runs first; CompletePurchase is deferred until the user closes the
		/// purchase-complete alert.
		/// </summary>
		protected override void OnPurchaseSuccess (ImmutablePurchaseSyncModel syncDaya)
		{
			// 親クラスの処理実行
			base.OnPurchaseSuccess(syncDaya);

			// 購入完了表示
			ShowBeginnerPackPurchasedAlert();
		}

		#endregion

		#region Alert

		/// <summary>
		/// ビギナーパック購入後のアラート表示
		/// </summary>
		protected void ShowBeginnerPackPurchasedAlert ()
		{
            // The alert is attached to the container's stage, not to the view, so it appears above
            // the product list.
            AlertsFactory.CreateBeginnerPackPurchased(mContainer_mc.stage, (alert, index) => {
				CompletePurchase();
			});
		}

		#endregion
	}
}
