/*
 * Shows the evolution options for one base card as swipeable pages, one per candidate evolution,
 * and runs the evolution itself. The evolution check is either passed in or fetched from the
 * server in Appear, after which AddChildren and UpdatePage pick the active candidate and rebuild
 * the top view. Tapping a requirement either buys an item with reverse coin or pushes the material
 * picker, which writes its picks straight into the shared requirement model. Confirming sends the
 * base card and the material UqIds; success updates the shared deck list and validator, plays the
 * animation, then shows the result and returns.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using Routine = BraleZo.ReversiD.Utils.Routine2;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    #region EvolutionViewController class
    public class EvolutionViewController : PageViewController
    {
        /// <summary>
        /// Handles reverse-coin item purchases; its success callback is set in the constructor and
        /// it is destroyed in Destroy.
        /// </summary>
        private ShopItemPurchaseDelegate mPurchaseDelegate;

        private MutableCardModel mBaseCard;
        /// <summary>
        /// Stays null until RetrieveEvolutionCheck succeeds when the caller passes none;
        /// GetTotalPages and UpdatePage read it.
        /// </summary>
        private MutableEvolutionCheckModel mEvolutionCheck;
        /// <summary>
        /// The candidate evolution for the current page, reassigned in UpdatePage.
        /// </summary>
        private MutableEvolutionCardModel mActiveEvolutionCard;

        private DeckValidator mDeckValidator;
        /// <summary>
        /// Shared deck list; a successful evolution replaces the base card in it and removes the
        /// consumed materials.
        /// </summary>
        private MutableCardDeckListModel mDeckList;

        private ImmutableEvolutionResultModel mResult;

        /// <summary>
        /// Flags on this object record a purchase or an evolution; the object comes from the caller
        /// and is never replaced here.
        /// </summary>
        private EvolutionResultStatus mResultStatus;

        /// <summary>
        /// The top view and the animation view never coexist; RemoveViews clears both.
        /// </summary>
        private EvolutionView mTopView_mc;
        private EvolutionAnimationView mAnimationView_mc;

        /// <summary>
        /// Pages are numbered from 1, so the zero-based evolutionCardIndex is shifted up, and
        /// UpdatePage shifts back with CurrentPage - 1. Index 0 opens page 1, which shows
        /// GetEvolutionCardAt(0).
        /// </summary>
        public EvolutionViewController(DisplayObjectContainer container, DeckValidator deckValidator,
            MutableEvolutionCheckModel evolutionCheck, MutableCardDeckListModel deckList, MutableCardModel card,
            int evolutionCardIndex, EvolutionResultStatus resultStatus) : base(container, evolutionCardIndex + 1)
        {
            Content = global::Content.CARD_BOX_EVOLUTION;
            Title = "進化 合成";

            mDeckValidator = deckValidator;

            mEvolutionCheck = evolutionCheck;
            mDeckList = deckList;
            mBaseCard = card;

            mResultStatus = resultStatus;

            mPurchaseDelegate = new ShopItemPurchaseDelegate(this);
            // Hooked up before any purchase can start, so a bought item updates this screen.
            mPurchaseDelegate.EvoItemPurchasedSuccess = OnEvoItemPurchaseSuccess;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Without a check the page count is unknown, so children are added only after the
            // fetch completes.
            if (mEvolutionCheck == null)
            {
                RetrieveEvolutionCheck();
            }
            else
            {
                AddChildren();
            }

            // 逆転コイン表示
            if (NavigationController != null)
            {
                // A reverse coin item is placed on the navigation bar while this screen shows;
                // Disappear clears it.
                var rcView = new NavigationBarRightItemReverseCoin();
                NavigationController.NavigationBar.SetRightItem(rcView, 12f);
            }
        }

        public override void Disappear(bool animated)
        {
            NavigationController.NavigationBar.SetRightItem(null, 12f);

            // Views are removed on disappear; Appear rebuilds them through AddChildren when the
            // check is already loaded.
            RemoveViews();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveViews();

            if (mPurchaseDelegate != null)
            {
                mPurchaseDelegate.Destroy();
                mPurchaseDelegate = null;
            }

            base.Destroy();
        }

        private void OnEvoItemPurchaseSuccess(ImmutableEvolutioItemModel evoItem, int purchasedCount)
        {
            // 購入したフラグを立てる
            mResultStatus.PurchasedEvoItem = true;

            // The new count is the item's current count plus the purchased amount, for example 1
            // held and 2 bought gives 3. CanEvolution then becomes true only when the base card is
            // at its max level and the active candidate has every requirement met, for example
            // level 40 of 40 with all items.
            mEvolutionCheck.ChangeEvoItemCount(evoItem.Id, evoItem.Count + purchasedCount);
            // 逆転コインで満たされたので進化フラグを再計算しておく
            mBaseCard.CanEvolution =
                mBaseCard.Level == mBaseCard.MaxLevel &&
                mActiveEvolutionCard.HasAllNeedItems();

            // Only the requirement display is refreshed, not the whole top view.
            mTopView_mc.UpdateNeedItems();
        }

        #region Override PageViewController
        protected override void AddChildren()
        {
            base.AddChildren();
            // UpdatePage runs after the base setup to choose the active candidate and build the
            // first top view.
            UpdatePage();
        }

        protected override int GetTotalPages()
        {
            return mEvolutionCheck.EvolutionCards.Count;
        }

        protected override void UpdatePage()
        {
            base.UpdatePage();

            // CurrentPage is 1-based, so page 2 maps to candidate index 1.
            mActiveEvolutionCard = mEvolutionCheck.GetEvolutionCardAt(CurrentPage - 1);

            // Each page change replaces the top view, since AddTopView removes the existing views
            // first.
            AddTopView();
        }

        protected override bool GetSwipeEnabled()
        {
            // Swiping is also off while MainSceneHelper reports a presented modal layer.
            return base.GetSwipeEnabled() &&
                !MainSceneHelper.PresentedModalLayer;
        }
        #endregion

        #region 確認アラート/進化開始
        private void ConfirmEvolve()
        {
            AlertsFactory.CreateConfirmEvolution(CameraHelper.AlertLayer,
                mActiveEvolutionCard.EvoType, mBaseCard.Name_JP, mActiveEvolutionCard.Card.Name_JP,
                delegate(IAlert alert, int index) {
                    // Only a positive answer starts the evolution; any other answer leaves the
                    // screen unchanged.
                    if (alert.IsSelectPositive)
                    {
                        EvolveCard();
                    }
                });
        }

        private void EvolveCard()
        {
            // PvP is disconnected and the scene locked before sending. The error path reverses
            // both, while the success path unlocks after preloading and reconnects PvP when the
            // result detail closes.
            DisconnectPvP();
            MainScene.Instance.Lock(true);

            var api = new CardBoxEvolutionAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, ImmutableCardModel originalCard, ImmutableEvolutionResultModel result) 
                {
                    OnEvolutionSuccess(result);
                },
                delegate (AppAPI sender, APIError apiError)
                {
                    OnEvolutionError(apiError);
                }
            );

            // 素材駒のuqId取得
            var materialCardUqIds = new List<string>();
            // The UqIds of every selected card of every requirement are sent in requirement order;
            // a requirement with no selected cards adds nothing.
            mActiveEvolutionCard.NeedItems.ForEach(delegate (ImmutableEvolutionNeedItemModel item)
            {
                item.SelectedCards.ForEach(delegate (ImmutableCardModel card)
                    {
                        materialCardUqIds.Add(card.UqId);
                    }
                );
            }
            );

            // The target evolution is identified by the candidate card's Id, while the base card
            // is passed whole.
            api.Send(mBaseCard, mActiveEvolutionCard.Card.Id, materialCardUqIds);
        }
        #endregion

        #region 進化チェック情報取得
        private void RetrieveEvolutionCheck()
        {
            var api = new CardBoxEvolutionCheckAPI(UserManager.Instance.Session);
            // On success the check is stored before AddChildren, which needs it for the page
            // count.
            api.RegisterCallback(delegate (AppAPI sender, ImmutableCardModel originalCard, MutableEvolutionCheckModel check) {
                    mEvolutionCheck = check;

                    MainScene.Instance.Unlock();
                    AddChildren();
                },
                delegate (AppAPI sender, APIError apiError) {
                    MainScene.Instance.Unlock();

                    // On failure the pages cannot be built, so closing the error alert pops this
                    // controller.
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index) {
                        Back();
                    }, "閉じる");
                });

            // The lock is set before sending and released in both callbacks.
            MainScene.Instance.Lock(true);
            api.Send(mBaseCard);
        }
        #endregion

        #region UI追加/削除
        private void AddTopView()
        {
            // Clearing first keeps a single top view per page.
            RemoveViews();

            // The view calls back for base card taps, requirement taps and the evolve button.
            mTopView_mc = new EvolutionView(mBaseCard, mActiveEvolutionCard,
                SelectTargetCard, SelectNeedItem, ConfirmEvolve);
            AddPageContent(mTopView_mc);

            // The page indicator is placed from the new view's asset Y, with an offset of 30.
            SetPageControlY(mTopView_mc.GetAssetY(), 30f);
        }
        #endregion

        #region タップイベント ベース駒/合成アイテム
        // ベース駒
        private void SelectTargetCard(ImmutableCardModel card, bool isLongTouch)
        {
            // A short tap on the base card goes back; a long tap on it, or any tap on another
            // card, opens its detail.
            var isTarget = mBaseCard == card; 
            if (isTarget && !isLongTouch)
            {
                Back();
            }
            else
            {
                // The detail view needs a mutable model, so a non-mutable card is copied. The
                // validator is passed only for the base card, and closing the detail reloads the
                // before card in the top view.
                var m = card as MutableCardModel ?? card.CopyAsMutableCardModel();

                PresentModalCardDetailView(
                    m, null, isTarget,
                    isTarget ? mDeckValidator : null,
                    () => { mTopView_mc.ReloadBeforeCard(); });
            }
        }

        // 必要素材アイテム
        private void SelectNeedItem(int needItemIndex, bool isLongTouch)
        {
            var targetNeedItem = mActiveEvolutionCard.GetNeedItemAt(needItemIndex);
            // A requirement that has an item goes into the reverse-coin purchase flow whatever the
            // touch type; card requirements go to the picker.
            if (targetNeedItem.EvoItem != null)
            {
                //　購入フロー
                mPurchaseDelegate.SelectEvoItemReverseCoin(targetNeedItem.EvoItem);
            }
            else
            {
                // コンプ素材画面へ
                SelectNeedCard(targetNeedItem, isLongTouch);
            }
        }

        // コンプ素材画面へ
        private void SelectNeedCard(MutableEvolutionNeedItemModel needItem, bool isLongTouch)
        {
            if (isLongTouch)
            {
                var needCard = needItem.GetDisplayCard().CopyAsMutableCardModel();
                // The detail gets the validator only when the copied display card has a UqId.
                var validator = !string.IsNullOrEmpty(needCard.UqId) ? mDeckValidator : null;

                PresentModalCardDetailView(needCard, null, false, validator);
            }
            else
            {
                PushNeedCardBoxViewController(needItem);
            }
        }

        private void PushNeedCardBoxViewController(MutableEvolutionNeedItemModel targetNeedItem)
        {
            // The picker's deck list is derived from the shared deck list, the base card and the
            // requirement.
            var deckList = MutableCardDeckListModel.CreateByEvoItemNeedCard(mDeckList, mBaseCard, targetNeedItem);

            // ベース駒・選択素材以外の選択しているコンプ素材を算出
            var usingOtherMaterials = new List<ImmutableCardModel>();
            // Picks from every other requirement are collected so the picker's deck check counts
            // them; the target's own picks are left out because the picker holds them in its
            // working list.
            foreach (var evoItem in mActiveEvolutionCard.NeedItems)
            {
                if (evoItem != targetNeedItem)
                {
                    usingOtherMaterials.AddRange(evoItem.SelectedCards);
                }
            }

            var nextVC = new EvolutionNeedCardBoxViewController(mContainer_mc, mDeckValidator, deckList, 
                mBaseCard, targetNeedItem, usingOtherMaterials);
            // The picker writes confirmed picks into targetNeedItem, the same object held by the
            // active candidate, so EvolveCard later sends them.
            NavigationController.PushViewController(nextVC);
        }
        #endregion

        #region 進化成功/失敗/アニメーション追加
        private void OnEvolutionSuccess(ImmutableEvolutionResultModel result)
        {
            // 進化したフラグを立てる
            mResultStatus.EvolutedCard = true;

            mResult = result;
            // The evolved card replaces the base card in both the deck list and the validator, so
            // later deck checks see it.
            mDeckList.ChangeCard(mBaseCard, result.EvolutionCard);
            mDeckValidator.ChangeCard(mBaseCard, result.EvolutionCard);

            // 素材としてデータ削除/デッキから取り除く
            mActiveEvolutionCard.NeedItems.ForEach(delegate (ImmutableEvolutionNeedItemModel item)
                {
                    item.SelectedCards.ForEach(delegate (ImmutableCardModel card) {
                            // Each consumed material is removed by UqId from the validator and
                            // from the deck list.
                            mDeckValidator.RemoveCardByUqId(card.UqId);
                            mDeckList.RemoveCardByUqId(card.UqId);
                        }
                    );
                }
            );

            if (mResult.CurrentCard != null)
            {
                // When the result reports a current card change, the user's current card is
                // switched to its After value.
                UserManager.Instance.ChangeCurrentCard(mResult.CurrentCard.After);
            }

            // パスだけ取得しておく
            var ids = new List<string>();
            // Character assets for the base card Id and the evolved card Id are preloaded; the
            // second argument depends on tablet detection.
            ids.Add(mBaseCard.Id);
            ids.Add(mResult.EvolutionCard.Id);

            var routine = Routine.Serial(
                AssetBundleUtils.PreloadCharas(ids, UnityUtils.IsTablet ? "Main" : "512"),
                Routine.Func(delegate () {
                        // The lock taken in EvolveCard is released only after preloading, and then
                        // the animation starts.
                        MainScene.Instance.Unlock();

                        AddAnimationView();
                    }
                )
            );

            UnityUtils.StartCoroutine(routine);
        }

        private void OnEvolutionError(APIError apiError)
        {
            MainScene.Instance.Unlock();
            // On failure the lock and PvP state from EvolveCard are restored before the error is
            // shown.
            ConnectPvP();

            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
        }

        private void AddAnimationView()
        {
            // The page view, swiping, the tab bar and the navigation bar are turned off for the
            // animation; AddResultView shows the tab bar again.
            HidePageView();
            RemoveViews();
            // スワイプ無効化
            mSwipeEnabled = false;

            if (TabBarController != null)
            {
                TabBarController.TabBar.Hidden = true;
            }
            NavigationController.NavigationBar.Hidden = true;

            mAnimationView_mc = new EvolutionAnimationView(mResult, mActiveEvolutionCard,
                delegate() {
                    // The animation's completion callback moves on to the result.
                    AddResultView();
                });

            mView_mc.addChild(mAnimationView_mc);
        }

        private void AddResultView()
        {
            if (TabBarController != null)
            {
                TabBarController.TabBar.Hidden = false;
            }
            // A suffix is appended to the title for the result.
            NavigationController.NavigationBar.Title = Title + "結果";

            RemoveViews();

            // カード詳細表示
            PresentModalCardDetailView(mResult.EvolutionCard, null, true, mDeckValidator,
                delegate () {
                    // Closing the result detail reconnects PvP and leaves this screen.
                    ConnectPvP();

                    Back();
                });
        }
        #endregion

        #region UI削除
        private void RemoveTopView()
        {
            if (mTopView_mc != null)
            {
                // Each remover acts only when its view exists and then nulls the field, so
                // RemoveViews works the same from Disappear, Destroy and view switches.
                mTopView_mc.Destroy();
                RemovePageContent(mTopView_mc);

                mTopView_mc = null;
            }
        }

        private void RemoveAnimationView()
        {
            if (mAnimationView_mc != null)
            {
                mAnimationView_mc.Destroy();
                mView_mc.removeChild(mAnimationView_mc);
                mAnimationView_mc = null;
            }
        }

        private void RemoveViews()
        {
            RemoveTopView();
            RemoveAnimationView();
        }
        #endregion

        private void Back()
        {
            NavigationController.PopViewController();
        }
    }
    #endregion
}
