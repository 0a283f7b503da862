/*
 * Drives the card evolution screen. It shows one horizontal page per evolution target of a base
 * card, sends the chosen evolution to the server, then plays an animation and shows the result
 * detail. On appear it locks the scene, loads a SWF bundle, fetches the evolution check unless one
 * was passed in, and only then builds the pages; every page change rebuilds the top view for the
 * active evolution card. Taps on the top view go to handlers for the base card, the target card
 * and the need items: items go to the reverse-coin purchase delegate, and cards go to detail or
 * material selection screens. After a successful evolution it updates the deck validator and the
 * equipped cards, preloads character assets, and runs the animation view, then the result view,
 * then pops back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 進化ビュー
    /// </summary>
    public class EvolutionViewController : PageViewController
    {
        /// <summary>
        /// Handles buying evolution items with reverse coin; it is created in the constructor and
        /// destroyed and nulled in Destroy.
        /// </summary>
        ShopItemPurchaseDelegate mPurchaseDelegate;

        /// <summary>
        /// 進化ベースカード
        /// </summary>
        MutableCardModel mBaseCard;

        /// <summary>
        /// 進化チェック
        /// </summary>
        MutableEvolutionCheckModel mEvolutionCheck;

        /// <summary>
        /// 現在アクティブな進化カード
        /// </summary>
        MutableEvolutionCardModel mActiveEvolutionCard;

        /// <summary>
        /// デッキ検証
        /// </summary>
        DeckValidator mDeckValidator;

        /// <summary>
        /// 進化結果
        /// </summary>
        ImmutableEvolutionResultModel mResult;

        /// <summary>
        /// 進化判定
        /// </summary>
        EvolutionResultStatus mResultStatus;

        /// <summary>
        /// トップビュー
        /// </summary>
        EvolutionView mTopView_mc;

        /// <summary>
        /// アニメーションビュー
        /// </summary>
        EvolutionAnimationView mAnimationView_mc;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="container"></param>
        /// <param name="deckValidator"></param>
        /// <param name="evolutionCheck"></param>
        /// <param name="baseCard"></param>
        /// <param name="evolutionCardIndex"></param>
        public EvolutionViewController(
            DisplayObjectContainer container,
            DeckValidator deckValidator,
            MutableEvolutionCheckModel evolutionCheck,
            MutableCardModel baseCard,
            int evolutionCardIndex,
            EvolutionResultStatus resultStatus
        ) : base(
            container,
            evolutionCardIndex + 1,
            1
        )
        {
            // The base receives evolutionCardIndex + 1, while UpdateHorizontalPage reads the card
            // at CurrentHorizontalPage - 1, so pages count from 1 and evolution cards from 0; for
            // example, card index 2 is shown on page 3.
            Content = Content.CARD_BOX_EVOLUTION;
            Title = "進化 合成";

            mDeckValidator = deckValidator;
            // This may be null, in which case RetrieveEvolutionCheck fetches it from the server
            // during the appear task before any page is built.
            mEvolutionCheck = evolutionCheck;
            mBaseCard = baseCard;
            mResultStatus = resultStatus;

            // 課金制御
            {
                mPurchaseDelegate = new ShopItemPurchaseDelegate(ShopType.REVERSE_COIN, this);
                // After a successful purchase, OnEvoItemPurchaseSuccess updates the stock count
                // and redraws the need items of the current page.
                mPurchaseDelegate.EvoItemPurchasedSuccess = OnEvoItemPurchaseSuccess;
            }
        }



        /// <summary>
        /// 登場
        /// </summary>
        /// <param name="animated"></param>
        public override void Appear(
            bool animated,
            Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null
        )
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // The reverse-coin item goes in the right slot only when a navigation controller is
            // attached; Disappear clears that slot again.
            if (NavigationController != null)
            {
                // ナビゲーションバー右ボタン RC
                NavigationBarRightItem item = new NavigationBarRightItemReverseCoin();
                NavigationController.NavigationBar.SetRightItem(item);
            }

            // Page views are not built here; they are added only after the asynchronous appear
            // task finishes.
            StartAppearTask();
        }



        /// <summary>
        /// 退場
        /// </summary>
        /// <param name="animated"></param>
        public override void Disappear(bool animated)
        {
            // Clears the right item set in Appear and tears down the top and animation views
            // before the base class handles the disappearance.
            NavigationController.NavigationBar.SetRightItem(null);
            RemoveViews();
            base.Disappear(animated);
        }



        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            RemoveViews();

            // The delegate is nulled after it is destroyed, so a second call to Destroy skips this
            // block.
            if (mPurchaseDelegate != null)
            {
                mPurchaseDelegate.Destroy();
                mPurchaseDelegate = null;
            }

            base.Destroy();
        }

        #region 課金制御

        /// <summary>
        /// 進化アイテム課金成功時
        /// </summary>
        /// <param name="evoItem"></param>
        /// <param name="purchasedCount"></param>
        void OnEvoItemPurchaseSuccess(ImmutableEvolutionItemModel evoItem, int purchasedCount)
        {
            // Records on the result status that an item was bought on this screen.
            mResultStatus.PurchasedEvoItem = true;

            // 進化アイテム在庫数を更新
            mEvolutionCheck.ChangeEvoItemCount(evoItem.Id, evoItem.Count + purchasedCount);

            // 最大レベルの場合は進化可能かを再チェック
            if (mBaseCard.Level == mBaseCard.MaxLevel)
            {
                // Evolution possibility is recomputed only when the base card is at MaxLevel;
                // below that level CanEvolutionType is left as it is.
                mBaseCard.CanEvolutionType = mEvolutionCheck.GetAllEvolutionPossibilityCheck();
            }

            // 現在ページの必要アイテム情報を更新
            mTopView_mc.UpdateNeedItems();
        }

        #endregion

        /// <summary>
        /// 画面を追加する
        /// </summary>
        protected override void AddChildren()
        {
            // Builds the base page structure first, then UpdateHorizontalPage creates the top view
            // for the current page.
            base.AddChildren();
            UpdateHorizontalPage();
        }



        /// <summary>
        /// 横方向の全ページ数を取得する
        /// </summary>
        /// <returns></returns>
        protected override int GetTotalHorizontalPages()
        {
            // One horizontal page per evolution card in the check, so the check must be loaded
            // before pages are built.
            return mEvolutionCheck.EvolutionCards.Count;
        }



        /// <summary>
        /// 横方向のページを更新する
        /// </summary>
        protected override void UpdateHorizontalPage()
        {
            base.UpdateHorizontalPage();

            // Converts the 1-based page number to the 0-based card index, then rebuilds the top
            // view for that card.
            mActiveEvolutionCard = mEvolutionCheck.GetEvolutionCardAt(CurrentHorizontalPage - 1);
            AddTopView();
        }



        /// <summary>
        /// 横方向スワイプが可能か取得する
        /// </summary>
        /// <returns></returns>
        protected override bool GetHorizontalSwipeEnabled()
        {
            // Swiping between evolution targets is blocked while a modal layer is shown.
            return base.GetHorizontalSwipeEnabled() && !MainSceneHelper.PresentedModalLayer;
        }



        /// <summary>
        /// 登場時の処理を開始する
        /// </summary>
        void StartAppearTask()
        {
            // The scene stays locked until the final step of the serial routine runs.
            MainScene.Instance.Lock();

            // The steps run in order: the bundle load, then the check fetch, which waits until
            // mEvolutionCheck is set, then unlocking and page creation, which needs that check for
            // the page count.
            mAppearTask = Routine.Serial(
                // パンくず用素材をバックグラウンドでDL
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL),
                // 進化チェック情報を取得
                RetrieveEvolutionCheck(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();

                    // 画面を追加する
                    AddChildren();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }



        /// <summary>
        /// 進化の確認をする
        /// </summary>
        void ConfirmEvolve()
        {
            // The alert receives the base card and the target card together with their Japanese
            // names; EvolveCard runs only if the user picks the positive button.
            AlertsFactory.CreateConfirmEvolution(
                CameraHelper.AlertLayer,
                mBaseCard,
                mActiveEvolutionCard,
                mBaseCard.Name_JP,
                mActiveEvolutionCard.Card.Name_JP,
                (alert, index) => {
                    if (alert.IsSelectPositive)
                    {
                        EvolveCard();
                    }
                }
            );
        }


        /// <summary>
        /// カードを進化する
        /// </summary>
        void EvolveCard()
        {
            // PvP is disconnected and the scene is locked for the request; OnEvolutionError
            // reconnects and unlocks, and on success the unlock comes after asset preloading and
            // Complete reconnects PvP.
            DisconnectPvP();
            MainScene.Instance.Lock();

            // カードボックス進化用API
            CardBoxEvolutionAPI api = new CardBoxEvolutionAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, ImmutableCardModel originalCard, ImmutableEvolutionResultModel result) => {
                    OnEvolutionSuccess(result);
                },
                (AppAPI sender, APIError apiError) => {
                    OnEvolutionError(apiError);
                }
            );

            // 進化実行
            List<string> materialCardUqIds = new List<string>();
            // Flattens the selected material cards of every need item, in need-item order, into
            // one list of UqIds; need items with no selected cards add nothing.
            mActiveEvolutionCard.NeedItems.ForEach((ImmutableEvolutionNeedItemModel item) => {
                item.SelectedCards.ForEach((ImmutableCardModel card) => {
                    materialCardUqIds.Add(card.UqId);
                });
            });
            // Sends the base card, the Id of the target card and the material UqIds.
            api.Send(mBaseCard, mActiveEvolutionCard.Card.Id, materialCardUqIds);
        }



        /// <summary>
        /// 進化チェック情報を取得する
        /// </summary>
        /// <returns></returns>
        IEnumerator RetrieveEvolutionCheck()
        {
            // Skips the request when the constructor already supplied a check.
            if (mEvolutionCheck != null) // 既取得済み
            {
                yield break;
            }

            // カードボックス進化用チェックAPI
            CardBoxEvolutionCheckAPI api = new CardBoxEvolutionCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, ImmutableCardModel originalCard, MutableEvolutionCheckModel check) => {
                    // Setting the field ends the polling loop below.
                    mEvolutionCheck = check;
                },
                (AppAPI sender, APIError apiError) => {
                    // On failure the scene is unlocked and an error alert is shown, and closing it
                    // pops this screen.
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAPIError(
                        CameraHelper.AlertLayer,
                        apiError,
                        (alert, index) => {
                            Back();
                        },
                        "閉じる"
                    );
                }
            );
            api.Send(mBaseCard);

            // 取得完了まで待ち
            while (mEvolutionCheck == null)
            {
                // Polls once per frame until the success callback has stored the check.
                yield return null;
            }
        }



        /// <summary>
        /// 上部ビューを追加する
        /// </summary>
        void AddTopView()
        {
            // Removes the previous top view and any animation view so that only one view is
            // attached after a page change.
            RemoveViews();
            
            // The four callbacks route base-card taps, target-card taps, need-item taps by index,
            // and the evolve button to the handlers below.
            mTopView_mc = new EvolutionView(mBaseCard, mActiveEvolutionCard,
                (ImmutableCardModel card, bool isLongTouch) => {
                    SelectBaseCard(card, isLongTouch);
                },
                (ImmutableCardModel card, bool isLongTouch) => {
                    SelectEvolutionCard(card, isLongTouch);
                },
                (int needItemIndex, bool isLongTouch) => {
                    SelectNeedItem(needItemIndex, isLongTouch);
                },
                () => {
                    ConfirmEvolve();
                }
            );
            AddPageContent(mTopView_mc);
            // Aligns the page control with the vertical position reported by the new top view.
            SetPageControlY(mTopView_mc.GetAssetY());
        }



        /// <summary>
        /// ベースカードを選択時の挙動
        /// </summary>
        /// <param name="card"></param>
        /// <param name="isLongTouch"></param>
        void SelectBaseCard(ImmutableCardModel card, bool isLongTouch)
        {
            // A long touch opens the owned-card detail for the base card; a short touch just
            // returns to the previous screen.
            if (isLongTouch)
            {
                // 所持カード詳細用ビューへ遷移
                PresentNavigatablePosessionCardDetail(
                    card as MutableCardModel,
                    null,
                    true,
                    mDeckValidator,
                    (Content toContent, ImmutableCardModel targetCard) => {},
                    (ImmutableCardModel saledCard) => {
                        // If the base card was sold from the detail, there is nothing left to
                        // evolve, so it is removed from the validator and the screen pops.
                        if (saledCard != null)
                        {
                            // 対象カードの売却（強化アイテム、進化アイテムの売却）
                            mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                            Back();
                        }
                        else
                        {
                            // 経験値など変更の可能性のあるタブを再描画
                            mTopView_mc.ReloadBeforeCard();
                        }
                    }
                );
            }
            else
            {
                Back();
            }
        }



        /// <summary>
        /// 進化カード選択時の挙動
        /// </summary>
        /// <param name="card">進化後カード</param>
        /// <param name="isLongTouch"></param>
        void SelectEvolutionCard(ImmutableCardModel card, bool isLongTouch)
        {
            // The target card is always shown in the detail view for other players' cards, as a
            // mutable copy, whether the touch is long or short.
            MutableCardModel mutableCard = card.CopyAsMutableCardModel();
            PresentOthersCardDetail(mutableCard);
        }



        /// <summary>
        /// 必要アイテム選択時の挙動
        /// </summary>
        /// <param name="needItemIndex">対象の必要アイテムのインデックス</param>
        /// <param name="isLongTouch"></param>
        void SelectNeedItem(int needItemIndex, bool isLongTouch)
        {
            MutableEvolutionNeedItemModel currentNeedItem = mActiveEvolutionCard.GetNeedItemAt(needItemIndex);
            // Need items that carry an evolution item go to the reverse-coin purchase flow; all
            // other need items are treated as material cards.
            if (currentNeedItem.EvoItem != null)
            {
                mPurchaseDelegate.SelectEvoItemReverseCoin(currentNeedItem.EvoItem);
            }
            else
            {
                SelectNeedCard(currentNeedItem, isLongTouch);
            }
        }

        /// <summary>
        /// 必要カード選択時の挙動
        /// </summary>
        /// <param name="needItem"></param>
        /// <param name="isLongTouch">trueならカード詳細、falseなら素材の選択</param>
        void SelectNeedCard(MutableEvolutionNeedItemModel needItem, bool isLongTouch)
        {
            if (isLongTouch)
            {
                // カード詳細へ遷移

                MutableCardModel mutableCard = needItem.GetDisplayCard().CopyAsMutableCardModel();

                // 所持カードの場合は所持カード詳細
                DeckValidator deckValidator = !string.IsNullOrEmpty(mutableCard.UqId) ? mDeckValidator : null;
                if (deckValidator != null)
                {
                    PresentNavigatablePosessionCardDetail(
                        mutableCard,
                        null,
                        false,
                        deckValidator,
                        (Content toContent, ImmutableCardModel targetCard) => {},
                        (ImmutableCardModel saledCard) => {
                            // If the material is sold, it is removed from both the check and the
                            // validator, and AddChildren rebuilds the pages so counts and
                            // selections reflect the loss.
                            if (saledCard != null)
                            {
                                // 対象カードの売却
                                mEvolutionCheck.RemoveSaledCard(saledCard);
                                mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                                AddChildren();
                            }
                        }
                    );
                }
                else
                {
                    PresentOthersCardDetail(mutableCard);
                }
            }
            else
            {
                // 進化必要カード選択画面へ遷移
                PushNeedCardBoxViewController(needItem);
            }
        }



        /// <summary>
        /// 進化必要カード選択画面へ遷移する
        /// </summary>
        void PushNeedCardBoxViewController(MutableEvolutionNeedItemModel targetNeedItem)
        {
            // Collects the cards already picked for every other need item of the active card, so
            // the selection screen receives what is taken elsewhere; the target item is skipped by
            // reference comparison.
            List<ImmutableCardModel> baseSelectedCards = new List<ImmutableCardModel>();
            foreach (ImmutableEvolutionNeedItemModel needItem in mActiveEvolutionCard.NeedItems)
            {
                if (needItem != targetNeedItem)
                {
                    baseSelectedCards.AddRange(needItem.SelectedCards);
                }
            }

            // The selection screen shares the validator, the base card, the check and the target
            // need item, so the selections made there reach this controller through those shared
            // models.
            EvolutionNeedCardBoxViewController controller = new EvolutionNeedCardBoxViewController(
                mContainer_mc,
                mDeckValidator,
                mBaseCard,
                mEvolutionCheck,
                targetNeedItem,
                baseSelectedCards,
                mActiveEvolutionCard.EvoType
            );
            NavigationController.PushViewController(controller);
        }



        /// <summary>
        /// 進化成功時の処理
        /// </summary>
        /// <param name="result"></param>
        void OnEvolutionSuccess(ImmutableEvolutionResultModel result)
        {
            // Marks the result status as evolved before the local data is updated.
            mResultStatus.EvolutedCard = true;

            // 成功結果を保持しておく
            mResult = result;

            // 変更後カードを登録
            mDeckValidator.ReplaceCard(result.EvolutionCard);

            // 進化素材に使用したカードをシーン内の保持リストから削除
            foreach (ImmutableEvolutionNeedItemModel item in mActiveEvolutionCard.NeedItems)
            {
                foreach (ImmutableCardModel card in item.SelectedCards)
                {
                    mDeckValidator.RemoveCardByUqId(card.UqId);
                }
            }

            // 現在装備カードを更新
            if (mResult.CurrentNormalCard != null)
            {
                UserManager.Instance.ChangeCurrentNormalCard(mResult.CurrentNormalCard.After);
            }
            if (mResult.CurrentReinforceCard != null)
            {
                UserManager.Instance.ChangeCurrentReinforceCard(mResult.CurrentReinforceCard.After);
            }

            // Assets for both the original and the evolved character are preloaded so the
            // animation can show both.
            List<string> charaIds = new List<string>();
            charaIds.Add(mBaseCard.Id);
            charaIds.Add(mResult.EvolutionCard.Id);

            // 進化結果カードのダウンロード
            Routine2 activeTask = Routine2.Serial(
                AssetBundleUtils.PreloadCharas(charaIds,
                                                (!UnityUtils.IsTablet ? "512" : "Main"),
                                                true),
                Routine2.Func(() =>
                {
                    // The scene is unlocked only after the preload has finished, and then the
                    // animation starts.
                    MainScene.Instance.Unlock();
                    AddAnimationView();
                })
            );
            UnityUtils.StartCoroutine(activeTask);
        }



        /// <summary>
        /// 進化失敗時の処理
        /// </summary>
        /// <param name="apiError"></param>
        void OnEvolutionError(APIError apiError)
        {
            // Undoes the lock and the PvP disconnect from EvolveCard; the alert has no callback,
            // so the user stays on the current page.
            MainScene.Instance.Unlock();
            ConnectPvP();

            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
        }



        /// <summary>
        /// 進化アニメーションビューを追加する
        /// </summary>
        void AddAnimationView()
        {
            // The page view, swipe, tab bar and navigation bar are hidden so the animation covers
            // the whole screen.
            HidePageView();
            RemoveViews();

            mSwipeEnabled = false;
            if (TabBarController != null)
            {
                TabBarController.TabBar.Hidden = true;
            }
            NavigationController.NavigationBar.Hidden = true;

            // When the animation calls back, the result view is shown.
            mAnimationView_mc = new EvolutionAnimationView(
                mResult,
                mActiveEvolutionCard,
                () => {
                    AddResultView();
                }
            );
            // The animation is added to mView_mc rather than to the page content, which is why
            // RemoveAnimationView removes it from mView_mc.
            mView_mc.addChild(mAnimationView_mc);
        }



        /// <summary>
        /// 結果ビューを追加する
        /// </summary>
        void AddResultView()
        {
            // Shows the tab bar again and appends a suffix to the title for the result screen.
            if (TabBarController != null)
            {
                TabBarController.TabBar.Hidden = false;
            }
            NavigationController.NavigationBar.Title = this.Title + "結果";

            RemoveViews();
            // Shows the evolved card in the owned-card detail; both branches end with Complete,
            // and a sold card is first removed from the validator.
            PresentNavigatablePosessionCardDetail(
                mResult.EvolutionCard,
                null,
                true,
                mDeckValidator,
                (Content toContent, ImmutableCardModel targetCard) => {},
                (ImmutableCardModel saledCard) => {
                    if (saledCard != null)
                    {
                        // 対象カードの売却
                        mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                        Complete();
                    }
                    else
                    {
                        Complete();
                    }
                }
            );
        }



        /// <summary>
        /// 完了する
        /// </summary>
        void Complete()
        {
            // Reconnects PvP, which was disconnected in EvolveCard, then leaves the screen.
            this.ConnectPvP();
            Back();
        }



        /// <summary>
        /// 上部ビューを削除する
        /// </summary>
        void RemoveTopView()
        {
            // The field is nulled after the view is destroyed and removed, so repeated calls do
            // nothing.
            if (mTopView_mc != null)
            {
                mTopView_mc.Destroy();
                RemovePageContent(mTopView_mc);
                mTopView_mc = null;
            }
        }



        /// <summary>
        /// アニメーションビューを削除する
        /// </summary>
        void RemoveAnimationView()
        {
            if (mAnimationView_mc != null)
            {
                mAnimationView_mc.Destroy();
                mView_mc.removeChild(mAnimationView_mc);
                mAnimationView_mc = null;
            }
        }



        /// <summary>
        /// ビューを削除する
        /// </summary>
        void RemoveViews()
        {
            // This is called from Disappear, Destroy, AddTopView, AddAnimationView and
            // AddResultView, which works because each removal checks for null.
            RemoveTopView();
            RemoveAnimationView();
        }



        /// <summary>
        /// 戻る
        /// </summary>
        void Back()
        {
            NavigationController.PopViewController();
        }
    }
}
