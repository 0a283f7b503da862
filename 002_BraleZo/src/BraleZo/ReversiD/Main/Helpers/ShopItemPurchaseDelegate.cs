/*
 * Handles shop purchases of cards, evolution items and events for the single coin type chosen at
 * construction. Each public Select method runs validations that show their own alert and stop at
 * the first failure: sale state, coin balance and, for cards, class rank and box slots. It then
 * asks the user to confirm or enter a count. The matching Purchase method rechecks coins, locks
 * the main scene and sends the API. On success it unlocks, plays a sound, merges the returned
 * rewards into the user, shows a completion alert and raises the matching public action. On an API
 * error it unlocks and shows an error alert.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public class ShopItemPurchaseDelegate
    {
        /// <summary>
        /// Raised after a successful evolution item purchase with the item and the purchased count.
        /// </summary>
        public Action<ImmutableEvolutionItemModel, int> EvoItemPurchasedSuccess;
        public Action<IShopCard> CardPurchasedSuccess;
        public Action<ImmutableShopItemEventModel> EventPurchasedSuccess;
        /// <summary>
        /// Raised when the user closes a sale-ended or sale-started alert, so the owner can refresh
        /// its list.
        /// </summary>
        public Action SaleStateChanged;
        /// <summary>
        /// Used only to ask about a full box; it may be null, and that dialog is then skipped.
        /// </summary>
        AppViewController mTargetController;
        /// <summary>
        /// Selects which coin balance is checked and, for cards, which buy API is used.
        /// </summary>
        ShopType mShopType;

        public ShopItemPurchaseDelegate (ShopType shopType, AppViewController controller)
        {
            mShopType = shopType;
            mTargetController = controller;
        }
    
        /// <summary>
        /// After Destroy, alert callbacks that are still open can still run, but they raise no
        /// success action and skip box slot confirmation.
        /// </summary>
        public void Destroy()
        {
            mTargetController = null;
            CardPurchasedSuccess = null;
            EvoItemPurchasedSuccess = null;
            EventPurchasedSuccess = null;
            SaleStateChanged = null;
        }

        bool ValidateRequiredCoinCount (long requiresCoin)
        {
            // Shop types other than the two cases below pass without any balance check.
            switch (mShopType) {
            case ShopType.REVERSE_COIN:
                if (UserManager.Instance.User.ReverseCoin < requiresCoin) {
                    // コイン不足
                    AlertsFactory.CreateCantPurchaseShortReverseCoin(CameraHelper.AlertLayer, (sender, index) => {
                        // On a reverse coin shortage, a positive choice opens the card box sale
                        // tab when a tab bar exists.
                        if(sender.IsSelectPositive && MainSceneHelper.TabBarController != null) {
                            MainSceneHelper.TabBarController.Select(TabContent.CARD_BOX, Content.CARD_BOX_SALE);
                        }
                    });
                    return false;
                }
                break;
            case ShopType.BATTLE_COIN:
                if (UserManager.Instance.User.BattleCoin < requiresCoin) {
                    AlertsFactory.CreateCantPurchaseShortBattleCoin(CameraHelper.AlertLayer);
                    return false;
                }
                break;
            }

            return true;
        }

        /// <summary>
        /// The checks run in the order class, coins, box slots, and each failure shows its own
        /// alert, so the user sees only the first problem.
        /// </summary>
        bool ValidateCard (IShopCard card, int count)
        {
            // レベル不足
            if (!ValidateNeedClassId(card)) {
                return false;
            }

            // コイン不足
            if (!ValidateRequiredCoinCount(card.CurrentPrice * count)) {
                return false;
            }

            // 最大数超過
            if (!ValidateMaxBoxSlot(card, count)) {
                return false;
            }

            return true;
        }

        bool ValidateNeedClassId (IShopCard card)
        {
            // 人事ランク足りてなくて買えない
            if (UserManager.Instance.User.ClassMatch.LastHighestClassId < card.NeedClassId) {
                AlertsFactory.CreateCantPurchaseNotReachClass(CameraHelper.AlertLayer, card.Name, card.NeedClassName);
                return false;
            }

            return true;
        }

        // 入手上限チェック
        bool ValidateMaxBoxSlot (IShopCard card, int count)
        {
            // Reinforce-type cards are checked against the reinforce box limit and all other cards
            // against the normal box limit. When the box is full, the controller's
            // ConfirmMaxBoxSlot callback retries PurchaseCard if space was added, which validates
            // again and buys without a further confirm alert. false is returned either way so the
            // caller stops.
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot && card.Card.CardType != StaticData.Instance.ReinforceCardType) {
                // カードの入手上限超えてて買えない
                if(mTargetController != null) {
                    mTargetController.ConfirmMaxBoxSlot((added) => {
                        if(added) {
                            PurchaseCard(card, count);
                        }
                    });
                }
                return false;
            } if (UserManager.Instance.User.IsOverMaxReinforceBoxSlot && card.Card.CardType == StaticData.Instance.ReinforceCardType) {
                // 強化カードの入手上限超えてて買えない
                if(mTargetController != null) {
                    mTargetController.ConfirmMaxBoxSlot((added) => {
                        if(added) {
                            PurchaseCard(card, count);
                        }
                    });
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Either sale transition shows an alert and blocks the purchase. The user has to select
        /// again after the list refreshes.
        /// </summary>
        bool ValidateSaleState (IShopItem shopModel)
        {
            // 販売終了
            if (shopModel.IsSaleCloseFromOpenState) {
                ShowOutOfSaleTimeAlert();
                return false;
            } else
            // 販売開始
            if (shopModel.IsSaleOpenFromCloseState) {
                ShowEnterSaleAlert();
                return false;
            }

            return true;
        }

        void OnAPIError (APIError apiError)
        {
            // Releases the lock taken with Lock(true) before the API was sent.
            MainScene.Instance.Unlock();
            // エラー
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
        }

        // カード関係처리------------------------
        public void SelectPurchaseCard(IShopCard card)
        {
            // Cards are always bought one at a time from the shop.
            int purchaseCount = 1;
            if (!ValidateCard(card, purchaseCount)) {
                return;
            }

            // For cards, the sale state is checked after the card checks. For evolution items and
            // events it is checked before the coin check.
            if (!ValidateSaleState(card)) {
                return;
            }

            ShowConfirmPurchaseCardAlert(card, purchaseCount);
        }

        void ShowConfirmPurchaseCardAlert (IShopCard card, int count)
        {
            // The confirm alert shows the unit price, which equals the total here because the
            // count is 1.
            AlertsFactory.CreatePurchaseCardConfirm(CameraHelper.AlertLayer, mShopType, card.Name, card.CurrentPrice, (sender, index) => {
                if(sender.IsSelectPositive) {
                    PurchaseCard(card, count);
                }
            });
        }

        void ShowOutOfSaleTimeAlert ()
        {
            AlertsFactory.CreatePurchaseCardSaleError(CameraHelper.AlertLayer, (sender, index) => {
                if(SaleStateChanged != null) {
                    SaleStateChanged();
                }
            });
        }

        void ShowEnterSaleAlert ()
        {
            AlertsFactory.CreatePurchaseCardSaleEnter(CameraHelper.AlertLayer, (sender, index) => {
                if(SaleStateChanged != null) {
                    SaleStateChanged();
                }
            });
        }

        void PurchaseCard (IShopCard card, int purchaseCount)
        {
            // Validation runs again because this is reached both from the confirm alert and from
            // the box slot confirmation callback.
            if (!ValidateCard(card, purchaseCount)) {
                return;
            }

            // The lock is held until OnCardPurchased or OnAPIError releases it.
            MainScene.Instance.Lock(true);
            switch (mShopType) {
            case ShopType.REVERSE_COIN:
                {
                    var api = new ReverseCoinShopBuyCardAPI(UserManager.Instance.Session);
                    api.RegisterCallback((sender, result) => {
                        OnCardPurchased(card, purchaseCount, result);
                    }, (sender, apiError) => {
                        OnAPIError(apiError);
                    });
                    api.Send(card.CurrentGoodsId, purchaseCount);
                    break;
                }

            case ShopType.BATTLE_COIN:
                {
                    var api = new BattleCoinShopBuyCardAPI(UserManager.Instance.Session);
                    api.RegisterCallback((sender, result) => {
                        OnCardPurchased(card, purchaseCount, result);
                    }, (sender, apiError) => {
                        OnAPIError(apiError);
                    });
                    api.Send(card.CurrentGoodsId, purchaseCount);
                    break;
                }

            default:
                Debug.LogError("Invalid type. " + mShopType);
                break;
            }
        }

        /// <summary>
        /// Unlocking comes first so the completion alert and the owner's success handler run on an
        /// unlocked scene.
        /// </summary>
        void OnCardPurchased (IShopCard card, int purchaseCount, ImmutableShopBuyResultModel result)
        {
            MainScene.Instance.Unlock();
            AudioManager.PlayAudioEvent("sfx_sys009");
            //coin の更新
            UserManager.Instance.MergeDistRewards(result.DistRewards);
            
            ShowPurchasedCardAlert(card, purchaseCount);

            if (CardPurchasedSuccess != null) {
                CardPurchasedSuccess(card);
            }
        }

        /// <summary>
        /// The completion alert shows the total, unit price times count.
        /// </summary>
        void ShowPurchasedCardAlert (IShopCard card, int purchaseCount)
        {
            // 購入
            AlertsFactory.CreatePurchaseCardCompleted(CameraHelper.AlertLayer, mShopType, card.Name, purchaseCount, card.CurrentPrice * purchaseCount);
        }

        // 育成アイテム関係処理------------------------

        public void SelectEvoItemReverseCoin(ImmutableEvolutionItemModel evoItem)
        {
            // Only the unit price is checked here because the count is not known until the input
            // alert is answered.
            if (!ValidateSaleState(evoItem)) {
                return;
            }

            if (!ValidateRequiredCoinCount(evoItem.CurrentPrice)) {
                return;
            }

            ShowPurchaseEvoItemCountInputAlert(evoItem);
        }

        void ShowPurchaseEvoItemCountInputAlert (ImmutableEvolutionItemModel evoItem)
        {
            PurchaseEvoItemInputAlert alert = null;
            // The alert variable is captured by the callback and is already assigned when the user
            // answers. A purchase happens only on a positive choice with a count above zero.
            alert =AlertsFactory.CreatePurchaseEvoItemInput(CameraHelper.AlertLayer, evoItem.Name, evoItem.CurrentPrice, (sender, index) => {
                if(alert.IsSelectPositive && alert.Count > 0) {
                    PurchaseEvoItem(evoItem, alert.Count);
                }
            });
        }

        void PurchaseEvoItem (ImmutableEvolutionItemModel evoItem, int purchaseCount)
        {
            // Now the real total is checked, e.g. price 50 x count 4 needs 200 coins; it is taken in long, as
            // a typed count can be up to int.MaxValue.
            if (!ValidateRequiredCoinCount((long)evoItem.CurrentPrice * purchaseCount)) {
                return;
            }

            // The lock is held until the success callback or OnAPIError releases it.
            MainScene.Instance.Lock(true);

            // Evolution items always go through the reverse coin buy API, whatever mShopType is,
            // while the coin check above uses the balance for mShopType.
            var api = new ReverseCoinShopBuyEvoItemAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) => {
                MainScene.Instance.Unlock();
                AudioManager.PlayAudioEvent("sfx_sys009");
                //coin の更新
                UserManager.Instance.MergeDistRewards(result.DistRewards);

                ShowPurchasedEvoItemAlert(evoItem, purchaseCount);

                if (EvoItemPurchasedSuccess != null) {
                    EvoItemPurchasedSuccess(evoItem, purchaseCount);
                }
            }, (sender, apiError) => {
                OnAPIError(apiError);
            });
            api.Send(evoItem.CurrentGoodsId, purchaseCount);
        }

        /// <summary>
        /// Virtual so a subclass can replace the completion alert. The shown total is unit price
        /// times purchased count.
        /// </summary>
        protected virtual void ShowPurchasedEvoItemAlert (ImmutableEvolutionItemModel evoItem, int purchasedCount)
        {
            // 購入
            AlertsFactory.CreatePurchaseEvoItemCompleted(CameraHelper.AlertLayer, evoItem.Name, purchasedCount, evoItem.CurrentPrice * purchasedCount);
        }

        // イベント関係処理------------------------

        public void SelectPurchaseEvent(MutableShopItemEventModel targetEvent)
        {
            if (!ValidateSaleState(targetEvent)) {
                return;
            }

            if (!ValidateRequiredCoinCount(targetEvent.CurrentPrice)) {
                return;
            }

            // Events are bought one at a time after confirmation.
            ShowConfirmPurchaseEventAlert(targetEvent, 1);
        }

        void ShowConfirmPurchaseEventAlert (MutableShopItemEventModel targetEvent, int count)
        {
            AlertsFactory.CreatePurchaseEventConfirm(CameraHelper.AlertLayer, targetEvent.TitleForAlert, targetEvent.CurrentPrice, (sender, index) => {
                if(sender.IsSelectPositive) {
                    PurchaseEvent(targetEvent, count);
                }
            });
        }

        void PurchaseEvent (MutableShopItemEventModel targetEvent, int purchaseCount)
        {
            // Coins are checked again because the balance can change while the confirm alert is
            // open.
            if (!ValidateRequiredCoinCount(targetEvent.CurrentPrice * purchaseCount)) {
                return;
            }

            MainScene.Instance.Lock(true);

            // Events always use the reverse coin buy API.
            var api = new ReverseCoinShopBuyEventAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) => {
                MainScene.Instance.Unlock();
                AudioManager.PlayAudioEvent("sfx_sys009");
                //coin の更新
                UserManager.Instance.MergeDistRewards(result.DistRewards);

                ShowPurchasedEventAlert(targetEvent, purchaseCount);

                if (EventPurchasedSuccess != null) {
                    EventPurchasedSuccess(targetEvent);
                }
            }, (sender, apiError) => {
                OnAPIError(apiError);
            });
            api.Send(targetEvent.CurrentGoodsId, purchaseCount);
        }

        void ShowPurchasedEventAlert (MutableShopItemEventModel targetEvent, int purchaseCount)
        {
            // 購入
            AlertsFactory.CreatePurchaseEventCompleted(CameraHelper.AlertLayer, targetEvent.TitleForAlert, targetEvent.CurrentPrice * purchaseCount, (sender, index) => {
                // A positive choice on the completion alert opens the vs-CPU top of the PvP battle
                // tab, with the event's AreaID passed as the battle id.
                if(sender.IsSelectPositive) {
                    NavigationOptions options = new NavigationOptions();
                    options.BattleId = targetEvent.AreaID;
                    MainSceneHelper.SelectTab(TabContent.PVP_BATTLE, Content.VS_CPU_TOP, options);
                }
            });
        }
    }
}
