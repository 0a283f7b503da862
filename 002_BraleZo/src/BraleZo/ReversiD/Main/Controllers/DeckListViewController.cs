/*
 * Shows a deck-formation screen as a two-axis pager. Horizontal pages are the decks of the current
 * deck type (page N is deck index N-1), and vertical pages are the deck types from
 * DeckGroupFactory.CreateValidDeckTypeList. Appear fetches the deck list once through DeckListAPI
 * into mDeckValidator, which every later step reads and changes; AddChildren then builds the deck
 * view and restores the page remembered for that type. Taps on the view push edit controllers or
 * open modals, and each modal turns swiping off until its close callback turns it back on. Every
 * change of page, name, cards or stock deck ends in ChangeDeck, which redraws the view.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class DeckListViewController : PageViewController
    {
        //================================================================================
        // 変数(protected)
        //================================================================================
        protected DeckValidator mDeckValidator;

        //================================================================================
        // 変数(private)
        //================================================================================
        private DeckType mFirstDeckType;        // 最初に表示するデッキのデッキタイプ
        /// <summary>
        /// Starts equal to mFirstDeckType and then follows vertical paging and deck-group choices,
        /// while mFirstDeckType stays fixed and drives the navigation bar style and the type handed
        /// to pushed edit controllers.
        /// </summary>
        private DeckType mTargetDeckType;       // 表示中のデッキのデッキタイプ
        private DeckViewEdit mDeckView_mc;
        private DeckMenuViewController mDeckMenuViewController;
        private DeckGroupViewController mDeckGroupViewController;
        private StockDeckDelegate mStockDeckDelegate = new StockDeckDelegate();
        /// <summary>
        /// Last horizontal page for each deck type, so leaving a type and coming back opens the
        /// same deck. It is filled on the first AddChildren for a type and rewritten by every
        /// ChangeDeck.
        /// </summary>
        private Dictionary<DeckType, int> mHorizontalPageHistory = new Dictionary<DeckType, int>();
        /// <summary>
        /// Cleared while a modal, the card detail or the leader tutorial is showing, so a swipe
        /// can't change the page underneath it. Both swipe getters AND it with the base result.
        /// </summary>
        private bool mIsSwipable = true;
        /// <summary>
        /// Lets AddChildren show the deck-type label only on its first call; after that,
        /// ChangeDeckType shows the label itself.
        /// </summary>
        private bool mIsInitialDisplay = true;

        //================================================================================
        // プロパティ(protected)
        //================================================================================
        protected CardDeckListModel TargetDeckList
        {
            // Null until RetrieveDeckList succeeds. The list returned follows the validator's
            // current target type, so it changes when ChangeDeckType switches the validator.
            get { return mDeckValidator != null ? mDeckValidator.TargetDeckList : null; }
        }

        //================================================================================
        // コンストラクタ
        //================================================================================
        public DeckListViewController(DisplayObjectContainer container, DeckType targetDeckType)
            : base(container, 1, 1)
        {
            Content = Content.DECK_FORMATION;
            Title = "デッキ編成";
            mFirstDeckType = targetDeckType;
            mTargetDeckType = targetDeckType;
        }

        //================================================================================
        // メソッド(public)
        //================================================================================
        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            // Uses the type fixed at construction, so the bar style stays the same when the user
            // pages to another deck type.
            return NavigationBarStyleUtils.GetStyle(mFirstDeckType);
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarStyleUtils.GetTitleIcon(mFirstDeckType);
        }

        public override string PreferredNavigationBarSubTitle()
        {
            return null;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, BraleZo.ReversiD.Main.Models.INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Started here and stopped in both Disappear and Destroy, so thumbnail animation runs
            // only while the screen is shown.
            CardThumbnailAnimationSync.Start();

            SetNavigationBarRightItemDeckType();
            // The right item is installed before the fetch ends. Its info handler checks for a
            // null TargetDeckList and its title handler checks for a null validator, so early taps
            // do nothing.
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            CardThumbnailAnimationSync.Stop();
            // Removes the deck-type right item that Appear installed.
            NavigationController.NavigationBar.SetRightItem(null, 12f);
            // Only the view is dropped; the validator and page history survive, and the next
            // Appear rebuilds the view through AddChildren.
            RemoveDeckView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            CardThumbnailAnimationSync.Stop();
            RemoveDeckView();
            DestroyDeckMenuViewController();
            DestroyDeckGroupMenuViewController();
            // The card-box state cached under the deck-edit key is cleared only on final teardown,
            // not on Disappear.
            CardBoxStateCache.Unset(CardBoxCacheKey.DECK_EDIT);
            base.Destroy();
        }

        //================================================================================
        // オーバーライドメソッド(protected)
        //================================================================================
        protected virtual void StartAppearTask()
        {
            StopAppearTask();
            MainScene.Instance.Lock();
            // The final step unlocks the scene and builds the children only when a validator came
            // back. After a failed request the page stays empty behind the error alert raised in
            // RetrieveDeckList.
            mAppearTask = Routine.Serial
            (
                RetrieveDeckList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    if (mDeckValidator != null)
                    {
                        AddChildren();
                    }
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        protected override void AddChildren()
        {
            base.AddChildren();
            // The deck view is recreated on every call, so switching deck type rebuilds it rather
            // than reusing the old one.
            AddDeckView();

            // 水平ページの履歴
            if (!mHorizontalPageHistory.ContainsKey(TargetDeckList.Type))
            {
                // The caller's navigation options are read only the first time a type is shown and
                // are then set to null. For example, DeckNo 3 with DeckCount 5 opens deck 3, while
                // 0 or 6 falls back to DeckHelper's last used deck.
                int targetDeckNo = CurrentNavigationOptions.DeckNo;
                CurrentNavigationOptions = null;
                if (targetDeckNo >= 1 && targetDeckNo <= TargetDeckList.DeckCount)
                {
                    mHorizontalPageHistory[TargetDeckList.Type] = targetDeckNo;
                }
                else
                {
                    mHorizontalPageHistory[TargetDeckList.Type] = DeckHelper.GetLastDeckNo(TargetDeckList);
                }
            }
            CurrentHorizontalPage = mHorizontalPageHistory[TargetDeckList.Type];
            // Vertical pages are 1-based positions in the valid type list; a target that is second
            // in that list gives page 2.
            CurrentVerticalPage = DeckGroupFactory.CreateValidDeckTypeList(mDeckValidator).IndexOf(TargetDeckList.Type) + 1;
            // Applying the page ends in ChangeDeck, which draws the deck and updates the history.
            UpdateHorizontalPage();

            // チュートリアル
            CheckTutorial();

            // 各継承クラスの処理
            OnDeckListViewAdded();

            // 初回表示時のみ「ガイルバトル」などのラベルを表示してアニメーション表示する
            if (mIsInitialDisplay)
            {
                mDeckView_mc.ShowDeckTypeLabel(mTargetDeckType);
                mIsInitialDisplay = false;
            }
        }

        protected override int GetTotalHorizontalPages()
        {
            // One horizontal page for each deck in the current type's list.
            return TargetDeckList.DeckCount;
        }

        protected override int GetTotalVerticalPages()
        {
            // One vertical page for each valid deck type; the list is rebuilt on each call.
            return DeckGroupFactory.CreateValidDeckTypeList(mDeckValidator).Count;
        }

        protected override void UpdateHorizontalPage()
        {
            base.UpdateHorizontalPage();
            // Every horizontal page change redraws the deck and stores the page in the history.
            ChangeDeck(CurrentHorizontalPage);
        }

        protected override void UpdateVerticalPage()
        {
            base.UpdateVerticalPage();

            try
            {
                List<DeckType> deckTypeList = DeckGroupFactory.CreateValidDeckTypeList(mDeckValidator);
                // CurrentVerticalPage is 1-based, so page 1 selects the first type. An index
                // outside the list throws and is only logged, leaving the current type on screen.
                DeckType newDeckType = deckTypeList[CurrentVerticalPage - 1];
                ChangeDeckType(newDeckType);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }

        protected override bool GetHorizontalSwipeEnabled()
        {
            return base.GetHorizontalSwipeEnabled() && mIsSwipable;
        }

        protected override bool GetVerticalSwipeEnabled()
        {
            return base.GetVerticalSwipeEnabled() && mIsSwipable;
        }

        protected virtual float GetChildContentBottomMargin()
        {
            // Bottom margin passed to the pushed edit controllers. Here it is the tab bar height,
            // and the event subclass overrides it.
            return LayoutUtils.TAB_BAR_H;
        }

        /// <summary>
        /// Hook that AddChildren calls after the view, pages and tutorial are set up; it is empty
        /// here.
        /// </summary>
        protected virtual void OnDeckListViewAdded()
        {
        }

        protected void ShowRuleAlert()
        {
            // TargetDeckList is null until the fetch succeeds, so an info tap before then does
            // nothing.
            if (TargetDeckList == null)
            {
                return;
            }
            AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, TargetDeckList.Info.Type, TargetDeckList.Info.RegulationText);
        }

        //================================================================================
        // コールバック
        //================================================================================
        protected System.Collections.IEnumerator RetrieveDeckList()
        {
            // 取得済みの場合は抜ける
            if (mDeckValidator != null)
            {
                // Returns at once once the validator is set, so later Appear calls reuse the data
                // already fetched.
                yield break;
            }

            bool failed = false;
            DeckListAPI api = new DeckListAPI(UserManager.Instance.Session);
            // Success stores the validator and failure sets the flag. Either one ends the wait
            // loop below, which yields one frame per pass.
            api.RegisterCallback(delegate(AppAPI sender, DeckValidator deckValidator)
            {
                mDeckValidator = deckValidator;
            }, delegate (AppAPI sender, APIError apiError)
            {
                failed = true;
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
            });
            MainScene.Instance.Lock();
            api.Send(mTargetDeckType, false, true);
            while (mDeckValidator == null && !failed)
            {
                yield return null;
            }
        }

        //================================================================================
        // メソッド(private)
        //================================================================================
        private void SetNavigationBarRightItemDeckType()
        {
            // Built from mTargetDeckType, so re-appearing after a type change shows the current
            // type. While the screen stays up, ChangeDeckType updates the item in place instead.
            NavigationBarRightItemDeckType navigationBarRightItemDeckType = new NavigationBarRightItemDeckType(mTargetDeckType);
            navigationBarRightItemDeckType.SetInfoSelectCallback(delegate { ShowRuleAlert(); });
            navigationBarRightItemDeckType.SetTitleSelectCallback(delegate { PresendDeckGroupViewController(); });
            NavigationController.NavigationBar.SetRightItem(navigationBarRightItemDeckType);
        }

        /// <summary>
        /// Opens the deck-group modal over the page. Any earlier instance is torn down first, and
        /// nothing opens before the deck list has been fetched.
        /// </summary>
        private void PresendDeckGroupViewController()
        {
            DestroyDeckGroupMenuViewController();

            if (mDeckValidator == null)
            {
                return;
            }

            mIsSwipable = false;
            mDeckGroupViewController = new DeckGroupViewController(CameraHelper.ModalLayer, mTargetDeckType, mDeckValidator);
            // On completion, swiping is turned back on and the type picked in the modal becomes
            // the shown type; if the user kept the same type, ChangeDeckType does nothing.
            mDeckGroupViewController.CompleteCallback = delegate
            {
                mIsSwipable = true;
                ChangeDeckType(mDeckGroupViewController.ActiveDeckType);
                DestroyDeckGroupMenuViewController();
            };
            mDeckGroupViewController.Appear(true);
        }

        private void DestroyDeckGroupMenuViewController()
        {
            if (mDeckGroupViewController != null)
            {
                mDeckGroupViewController.Disappear(false);
                mDeckGroupViewController.Destroy();
                mDeckGroupViewController = null;
            }
        }

        private void ChangeDeckType(DeckType newDeckType)
        {
            // Picking the type already shown is a no-op, which keeps the current page and view
            // intact.
            if (mTargetDeckType == newDeckType)
            {
                return;
            }

            mTargetDeckType = newDeckType;
            // The validator switches before AddChildren, so TargetDeckList and the history lookup
            // there already see the new type.
            mDeckValidator.ChangeTargetDeckType(newDeckType);
            AddChildren();

            // The bar item is updated in place after the children are rebuilt, not created again.
            NavigationBarRightItemDeckType navigationBarRightItemDeckType = NavigationController.NavigationBar.GetRightBarItem<NavigationBarRightItemDeckType>();
            navigationBarRightItemDeckType.Update(mTargetDeckType);

            mDeckView_mc.ShowDeckTypeLabel(mTargetDeckType);
        }

        //================================================================================
        // コールバック
        //================================================================================
        private void ShowTrialDeckHelpAlert(ICardDeck deck)
        {
            AlertsFactory.CreateTrialDeckDescription(CameraHelper.AlertLayer, deck);
        }

        private void AddDeckView()
        {
            // The scene is unlocked here as well, because AddChildren can run right after a locked
            // fetch. The old view is destroyed so only one deck view exists at a time.
            MainScene.Instance.Unlock();
            RemoveDeckView();
            mDeckView_mc = new DeckViewEdit
            (
                (sender, selectedCard, isLongTouch) => {
                    // The view reports the tapped card, and its index is found by UqId in the deck
                    // of the current page (page N is deck N-1). A long touch then opens the card
                    // detail and a short tap pushes single-card editing.
                    int targetCardIndex = TargetDeckList[CurrentHorizontalPage - 1].SearchIndexByUqId(selectedCard.UqId);
                    if (isLongTouch)
                    {
                        PresentCardDetailController(targetCardIndex);
                    }
                    else
                    {
                        PushEditCardViewController(CurrentHorizontalPage, targetCardIndex);
                    }
                },
                (sender) => {
                    // デフォルトの長押し時の処理は無効
                },
                (sender) => {
                    PushEditCardsViewController(CurrentHorizontalPage);
                },
                (sender) => {
                    PushChangeLeaderViewController(CurrentHorizontalPage);
                },
                (sender) => {
                    PresentDeckMenuViewController(CurrentHorizontalPage);
                },
                (sender) => {
                    ShowChangeDeckNameAlert(CurrentHorizontalPage);
                }
            );
            mDeckView_mc.TrialHelpButtonCallback = ShowTrialDeckHelpAlert;

            AddPageContent(mDeckView_mc);

            {
                Rect displayRect = DeckHelper.GetStandardDisplayRect();
                // Fits the view into the standard deck rect, then moves the page control to the
                // view's resulting y so the two line up.
                mDeckView_mc.ContainInRect(displayRect);
            }
            SetPageControlY(mDeckView_mc.y);
        }

        private void RemoveDeckView()
        {
            if (mDeckView_mc != null)
            {
                mDeckView_mc.Destroy();
                mDeckView_mc = null;
            }
        }

        private void PresentCardDetailController(int targetCardIndex)
        {
            // Swiping stays off until one of the detail callbacks below runs.
            mIsSwipable = false;

            MutableCardModel targetCard = TargetDeckList[CurrentHorizontalPage - 1][targetCardIndex] as MutableCardModel;
            // Editable deck types open the owned-card detail, whose close callback can report a
            // sold card. Other types open a read-only detail that only redraws on close.
            if (mDeckValidator.EditableTargetDeckType)
            {
                CardSpecialInfo cardSpecialInfo = TargetDeckList.GetCardSpecialInfo(targetCard);
                PresentNavigatablePosessionCardDetail(
                    targetCard,
                    cardSpecialInfo,
                    true,
                    mDeckValidator,
                    delegate (Content toContent, ImmutableCardModel displayedCard)
                    {
                        // イベントデッキは閉じなければならないので、dismissする
                        EventDeckModalNavigationController navigationController = NavigationController as EventDeckModalNavigationController;
                        if (navigationController != null)
                        {
                            navigationController.DismissCallback();
                        }
                    },
                    delegate (ImmutableCardModel saledCard)
                    {
                        mIsSwipable = true;
                        // A sold card is removed from the validator by UqId before redrawing, so
                        // the deck no longer shows it. Otherwise the deck is simply redrawn to
                        // pick up changes made in the detail.
                        if (saledCard != null)
                        {
                            mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                            ChangeDeck(CurrentHorizontalPage);
                        }
                        else
                        {
                            ChangeDeck(CurrentHorizontalPage);
                        }
                    });
            }
            else
            {
                PresentOthersCardDetail(targetCard,
                    delegate()
                    {
                        mIsSwipable = true;
                        ChangeDeck(CurrentHorizontalPage);
                    });
            }
        }

        private void PushEditCardsViewController(int targetDeckNo)
        {
            // ここにくることはないが念のため
            if (!mDeckValidator.EditableTargetDeckType)
            {
                return;
            }

            // Pins the page to the tapped deck before building the child, which receives the
            // validator, the 1-based deck number and the bottom margin.
            CurrentHorizontalPage = targetDeckNo;
            DeckEditCardsViewController viewController = new DeckEditCardsViewController(mContainer_mc, mFirstDeckType, mDeckValidator, CurrentHorizontalPage, GetChildContentBottomMargin());
            NavigationController.PushViewController(viewController);
        }

        private void PushEditCardViewController(int targetDeckNo, int selectedCardIndex)
        {
            // ここにくることはないが念のため
            if (!mDeckValidator.EditableTargetDeckType)
            {
                return;
            }

            // As with whole-deck editing, the page is pinned first; the child also gets the card
            // index found by UqId in the tap handler.
            CurrentHorizontalPage = targetDeckNo;
            DeckEditCardViewController viewController = new DeckEditCardViewController(mContainer_mc, mFirstDeckType, mDeckValidator, CurrentHorizontalPage, selectedCardIndex, GetChildContentBottomMargin());
            NavigationController.PushViewController(viewController);
        }

        private void PushChangeLeaderViewController(int targetDeckNo)
        {
            // ここにくることはないが念のため
            if (!mDeckValidator.EditableTargetDeckType)
            {
                return;
            }

            CurrentHorizontalPage = targetDeckNo;
            // A deck that is not Usable can't take a new leader, so an alert is shown instead of
            // the push.
            if (!TargetDeckList[CurrentHorizontalPage - 1].Usable())
            {
                AlertsFactory.CreateCantChangeLeader(CameraHelper.AlertLayer);
                return;
            }

            // The view's origin is turned into global coordinates and passed on with its width and
            // the asset's y.
            Vector2 globalPosition = mDeckView_mc.parent.localToGlobal(new Vector2(mDeckView_mc.x, mDeckView_mc.y));
            DeckChangeLeaderViewController viewController = new DeckChangeLeaderViewController(mContainer_mc, mFirstDeckType, mDeckValidator, CurrentHorizontalPage, mDeckView_mc.width, globalPosition, mDeckView_mc.Asset.y);
            NavigationController.PushViewController(viewController);
        }

        private void PresentDeckMenuViewController(int targetDeckNo)
        {
            mIsSwipable = false;

            // The menu gets the chosen deck (targetDeckNo is 1-based, so index targetDeckNo-1) and
            // the stock-deck status. Both callbacks turn swiping back on and tear the menu down,
            // and a selection first runs the chosen action.
            mDeckMenuViewController = new DeckMenuViewController(CameraHelper.ModalLayer, TargetDeckList[targetDeckNo - 1], mDeckValidator.StockDeckStatus);
            mDeckMenuViewController.Appear(true);
            mDeckMenuViewController.SelectMenuCellCallback = delegate(int index, ISelectMenuInfo selectedInfo)
            {
                mIsSwipable = true;
                SelectDeckMenuCell(selectedInfo, targetDeckNo);
                DestroyDeckMenuViewController();
            };
            mDeckMenuViewController.CloseCallback = delegate
            {
                mIsSwipable = true;
                DestroyDeckMenuViewController();
            };
        }

        private void SelectDeckMenuCell(ISelectMenuInfo info, int targetDeckNo)
        {
            // Maps the menu entry's destination to an action on the same deck; an unknown
            // destination is only logged.
            switch (info.DestinationContent)
            {
                case Content.DECK_CLEAR:
                    ShowRemoveDeckConfirmAlert(targetDeckNo);
                    break;

                case Content.DECK_SAVE:
                    // Saving shows the save alert and, once that completes, opens the stock deck
                    // list for the same deck.
                    mStockDeckDelegate.ShowDeckSaveAlert(mDeckValidator, TargetDeckList[targetDeckNo - 1], () =>
                    {
                        PresentStockDeckViewController(targetDeckNo);
                    });
                    break;

                case Content.DECK_RESTORE:
                    PresentStockDeckViewController(targetDeckNo);
                    break;

                case Content.DECK_CHANGE_NAME:
                    ShowChangeDeckNameAlert(targetDeckNo);
                    break;

                default:
                    Debug.LogError("Invalid info.DestinationContent >>> " + info.DestinationContent);
                    break;
            }
        }

        private void DestroyDeckMenuViewController()
        {
            if (mDeckMenuViewController != null)
            {
                mDeckMenuViewController.Disappear(true);
                mDeckMenuViewController.Destroy();
                mDeckMenuViewController = null;
            }
        }

        private void ShowChangeDeckNameAlert(int deckNo)
        {
            // Declared as null first so the lambda below can read the typed name from the alert.
            // The variable is assigned by the time the callback fires.
            InputDeckNameAlert alert = null;
            string deckName = TargetDeckList[deckNo - 1].DeckName;
            alert = AlertsFactory.CreateChangeDeckName(CameraHelper.AlertLayer, deckName, (sender, index) =>
            {
                if (sender.IsSelectPositive)
                {
                    ChangeDeckName(deckNo, alert.DeckName);
                }
            });
        }

        private void ChangeDeckName(int deckNo, string newDeckName)
        {
            // The local name changes only after the server accepts it. On error the scene is
            // unlocked and the API error alert is shown with a no-op handler.
            MainScene.Instance.Lock();
            ChangeDeckNameAPI api = new ChangeDeckNameAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate(AppAPI sender)
            {
                MainScene.Instance.Unlock();
                TargetDeckList.ChangeDeckName(deckNo, newDeckName);
                ChangeDeck(CurrentHorizontalPage);
            }, delegate (AppAPI sender, APIError apiError)
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => { });
            });
            api.Send(mTargetDeckType, deckNo, newDeckName);
        }

        private void ShowRemoveDeckConfirmAlert(int deckNo)
        {
            // There is no deck list before the fetch, so no confirmation is shown.
            if (TargetDeckList == null)
            {
                return;
            }

            string deckName = TargetDeckList[deckNo - 1].DeckName;
            AlertsFactory.CreateRemoveDeckConfirm(CameraHelper.AlertLayer, deckName, delegate(IAlert alert, int index) {
                if (alert.IsSelectPositive)
                {
                    RemoveDeck(deckNo);
                }
            });
        }

        private void RemoveDeck(int no)
        {
            RemoveDeckAPI api = new RemoveDeckAPI(UserManager.Instance.Session);
            // On success the list removes the deck number returned by the API and yields a new
            // CardDeckModel. The validator adopts that model before the page is redrawn.
            api.RegisterCallback(delegate(AppAPI sender, int deckNo)
            {
                MainScene.Instance.Unlock();
                CardDeckModel newCardDeck = TargetDeckList.RemoveDeck(deckNo);
                mDeckValidator.ChangeCardDeck(newCardDeck);
                ChangeDeck(CurrentHorizontalPage);
            }, delegate (AppAPI sender, APIError apiError)
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => { });
            });
            // The lock is taken just before Send, and both callbacks release it.
            MainScene.Instance.Lock();
            api.Send(TargetDeckList[CurrentHorizontalPage - 1]);
        }

        private void ChangeDeck(int no)
        {
            // Redraws from CurrentHorizontalPage. It records the page in the per-type history,
            // saves it through DeckHelper as the last used deck, then hands the deck and its
            // incomplete reasons to the view; page 2, for example, stores 2 and draws deck index
            // 1.
            mHorizontalPageHistory[TargetDeckList.Type] = CurrentHorizontalPage;
            DeckHelper.SaveLastUseDeckNo(TargetDeckList, CurrentHorizontalPage);

            CardDeckModel deck = TargetDeckList[CurrentHorizontalPage - 1];
            List<IncompleteDeckReason> incompleteDeckReasons = deck.GetIncompleteReasons();
            mDeckView_mc.Update(deck);
            mDeckView_mc.CheckIncompleteDeck(incompleteDeckReasons);
        }

        private void CheckTutorial()
        {
            // The leader tutorial applies only to the normal deck type.
            if (TargetDeckList.Type != DeckType.NORMAL)
            {
                return;
            }

            if (TutorialHelper.RequiredDeckLeader)
            {
                Vector2 currentPageViewPosition = CurrentPageViewPosition;

                Rect leaderCardRect = mDeckView_mc.LeaderCardRect;
                // Both rects are shifted by the current page's position so they are relative to
                // the visible page.
                leaderCardRect.position -= currentPageViewPosition;

                Rect deckRect = mDeckView_mc.DeckRect;
                deckRect.position -= currentPageViewPosition;

                TutorialDeckController.Create(CameraHelper.ModalLayer, leaderCardRect, deckRect, delegate () 
                {
                    mIsSwipable = true;
                });

                // Swiping is blocked until the tutorial's callback runs.
                mIsSwipable = false;
            }
        }

        //================================================================================
        // 通常デッキ系メソッド
        //================================================================================
        private void PresentStockDeckViewController(int targetDeckNo)
        {
            mIsSwipable = false;

            // The modal works on the deck at index targetDeckNo-1. Its callback receives the stock
            // deck the user picked, and swiping comes back in either case.
            StockDeckModalNavigationController.Create(mDeckValidator, mDeckValidator.TargetDeckList[targetDeckNo - 1], delegate(StockDeckModel targetReadStockDeck)
            {
                mIsSwipable = true;
                ApplyStockDeck(targetDeckNo, targetReadStockDeck);
            });
        }

        private void ApplyStockDeck(int targetDeckNo, IStockDeck sourceStockDeck)
        {
            // A null choice leaves the deck unchanged.
            if (sourceStockDeck == null)
            {
                return;
            }

            CardDeckModel sourceCardDeck = TargetDeckList[targetDeckNo - 1];
            mStockDeckDelegate.LoadStockDeck(mDeckValidator, sourceCardDeck, sourceStockDeck, delegate(CardDeckModel loadedCardDeck)
            {
                // A null result from LoadStockDeck leaves the view as it is; otherwise the deck is
                // redrawn.
                if (loadedCardDeck == null)
                {
                    return;
                }
                ChangeDeck(targetDeckNo);
            });
        }
    }
}
