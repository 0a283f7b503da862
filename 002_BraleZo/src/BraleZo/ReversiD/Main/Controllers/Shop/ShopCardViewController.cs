/*
 * Card-exchange screen of the coin shop. On Appear it stops any running appear task, locks the
 * scene, loads two SWF bundles and fetches the card list into mAllList. It then unlocks and builds
 * the card view. The purchasable list is derived from mAllList using the current server time, a
 * filter and a sort. It is rebuilt with the table whenever the sort or filter changes, a card
 * purchase succeeds or the sale state changes. The purchase delegate's callbacks are wired in the
 * constructor, and the view is torn down on both Disappear and Destroy.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
	/// <summary>
	/// シャフラーコインショップのカード画面を制御する
	/// </summary>
    public class ShopCardViewController : AbstractShopViewController
    {
		/// <summary>
		/// Full server list; the displayed list is always derived from it, never edited directly
		/// except through card.Purchased.
		/// </summary>
		private ImmutableReverseCoinCardListModel mAllList;
        /// <summary>
        /// View callbacks pass row indices into this list, so it must be rebuilt before every
        /// BuildTable call to keep the indices aligned.
        /// </summary>
        private List<ImmutableReverseCoinCardModel> mPurchasableList;

		// シャフラーコインカードショップリスト画面
		private ShopCardView mShopCardView_mc;

        public ShopCardViewController(DisplayObjectContainer container) : base(container)
        {
            this.Content = Content.SHOP_CARD;

            Title = "駒交換";

            // Hooks purchase results back into this screen so the table refreshes after a buy or a
            // sale-state change.
            mPurchaseDelegate.CardPurchasedSuccess = OnCardPurchaseSuccess;
            mPurchaseDelegate.SaleStateChanged = OnSaleStateChanged;
        }

        /// <summary>
        /// プロフィールヘッダー隠蔽
        /// </summary>
        public override bool ProfileHeaderHidden()
        {
            // true = 隠蔽する
            // false = 表示する
            return false;
        }

        /// <summary>
        /// NavigationBarの影を消す
        /// </summary>
        public override bool PreferredNavigationBarShadowHidden()
        {
            return true;
        }

        /// <summary>
        /// NavigationBarのタイトルアイコン
        /// </summary>
        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.SHOP;
        }

		#region -xxxxxxxxxxxxxxxxxxxxxxxx ViewController
		
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

            StartAppearTask();
		}
		
		public override void Disappear (bool animated)
		{
            RemoveShopCardView();

			base.Disappear (animated);
		}
        
		public override void Destroy ()
		{
            RemoveShopCardView();

			base.Destroy ();
		}
		#endregion

        #region 演出処理
        /// <summary>
        /// タスクを開始します
        /// </summary>
        private void StartAppearTask()
        {
            // すでに呼ばれている場合があるらしい
            StopAppearTask();

            // The lock covers both bundle loading and the API fetch; it is released just before
            // the view is built.
            MainScene.Instance.Lock(true);

            mAppearTask = Routine.Serial(
                LoadSwfBundles(LinkageSWF.CARD_BOX, LinkageSWF.PANEL_SORT_FILTER),
                RetrieveCards(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();

                    AddShopCardView();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

		/// <summary>
		/// カードショップAPIでカードリストを取得し、mAllListに登録する
		/// </summary>
		/// <returns>The cards.</returns>
		private IEnumerator RetrieveCards()
		{
			bool retrieving = true;
            var api = new ReverseCoinShopCardListAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, list) => {
				// Clearing retrieving lets the serial task continue to the final step that builds
				// the view.
				retrieving = false;
                mAllList = list;
			}, (sender, apiError) => {
				MainScene.Instance.Unlock();

				// unity5にとって、callback引数をnullにしたらオーバーロードしてしまう
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
					// なにもしない
				}, "閉じる");
			});
			api.Send();

			while (retrieving)
			{
				yield return null;
			}
		}

        /// <summary>
        /// フィルターとソートによって判定したリストを取得する
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="sort"></param>
        private void UpdatePurchasableList(CardFilter filter, CardSort sort)
        {
            // Purchasability is judged at the API clock's current time, then CardBoxSortHelper
            // applies the filter and sort.
            var sources = mAllList.GetPurchasableList(APIClock.Instance.Now);
            mPurchasableList = CardBoxSortHelper.SortForReverseCoinShop(sources, filter, sort);
        }

		private void AddShopCardView()
		{
			RemoveShopCardView();

            // Initial state is every card sorted by rarity; later rebuilds take the filter and
            // sort from the view's current settings.
            var filter = CardFilter.ALL;
            var sort = CardSort.RARITY;
            UpdatePurchasableList(filter, sort);

			mShopCardView_mc = new ShopCardView ((index) => {
				// The index refers to mPurchasableList as it was when the table was last built.
				var card = mPurchasableList[index];
				mPurchaseDelegate.SelectPurchaseCard (card);
			}, (index) => {
				// The detail view receives a mutable copy of the card rather than the shop's
				// immutable model.
				var card = mPurchasableList [index].Card.CopyAsMutableCardModel ();
				PresentModalCardDetailView (card, null);
			});
            // A sort change keeps the view's current filter; the list is recomputed before
            // BuildTable so the rows match the indices.
            mShopCardView_mc.SetNewSortCallback(newSorter => {
                UpdatePurchasableList(mShopCardView_mc.CurrentCardFilter, newSorter);
                mShopCardView_mc.BuildTable(mPurchasableList, mShopCardView_mc.CurrentCardFilter, newSorter);
            });
            mShopCardView_mc.SetNewFilterCallback(newFilter => {
                UpdatePurchasableList(newFilter, mShopCardView_mc.CurrentCardSort);
                mShopCardView_mc.BuildTable(mPurchasableList, newFilter, mShopCardView_mc.CurrentCardSort);
            });

            mShopCardView_mc.BuildTable(mPurchasableList, filter, sort);
            mView_mc.addChild(mShopCardView_mc);
		}

		private void RemoveShopCardView()
		{
			if (mShopCardView_mc != null) 
			{
                mShopCardView_mc.Destroy();
				mView_mc.removeChild (mShopCardView_mc);
				mShopCardView_mc = null;
			}
		}
        #endregion

		#region 購入処理

        private void OnCardPurchaseSuccess(ImmutableReverseCoinCardModel card)
        {
            // Marks the card purchased in mAllList's model, so the rebuild below reflects the new
            // purchase state.
            card.Purchased();

            UpdateDisplay();
        }

        private void OnSaleStateChanged()
        {
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Relies on mShopCardView_mc existing, because it reads the filter and sort from the
            // view.
            UpdatePurchasableList(mShopCardView_mc.CurrentCardFilter, mShopCardView_mc.CurrentCardSort);
            mShopCardView_mc.BuildTable(mPurchasableList, mShopCardView_mc.CurrentCardFilter, mShopCardView_mc.CurrentCardSort);
        }

        #endregion

    }
}
