/*
 * Lists the cards that can be evolved and starts evolving a chosen card. Every appearance records
 * an API-clock time, mDisplayTime, that is used to decide which cards are evolvable. The deck list
 * is fetched again only when a shared EvolutionResultStatus reports an evolution or an evolution
 * item purchase. A plain tap checks the card and pushes either a list of evolution choices or the
 * evolution screen directly. A long touch opens the card detail, where a sold card is removed from
 * the box. The status object is passed by reference to the pushed controllers, and that is how
 * results come back.
 */
using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// Both flags are cleared by Reset. CheckUpdateRequired returns true when either flag is set;
    /// comparing PurchasedEvoItem with true is the same as reading it.
    /// </summary>
    public class EvolutionResultStatus
    {
        public bool EvolutedCard;
        public bool PurchasedEvoItem;

        public bool CheckUpdateRequired()
        {
            var required = true;
            return EvolutedCard || PurchasedEvoItem == required;
        }

        public void Reset()
        {
            EvolutedCard = false;
            PurchasedEvoItem = false;
        }
    }

    /// <summary>
    /// 進化タブの駒箱画面
    /// </summary>
    public class EvolutionCardBoxViewController : AbstractCardBoxViewController
    {
        private EvolutionResultStatus mResultStatus;
        /// <summary>
        /// The same time is used for enabling thumbnails, the evolution check alert and counting
        /// evolution targets, so all three agree about time-dependent evolvability.
        /// </summary>
        private double mDisplayTime;

        public EvolutionCardBoxViewController(DisplayObjectContainer container)
            : base(container, DeckType.NORMAL)
        {
            Content = Content.CARD_BOX_EVOLUTION_TOP;
            Title = "進化 駒選択";
            mResultStatus = new EvolutionResultStatus();
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        protected override bool CanEvolutionFlagRequired()
        {
            return true;
        }

        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
            return CardSortInfoFactory.GetEvolutionCardBox(CurrentCardBoxStateType);
        }

        protected override void OnSelectCard(CardThumbnail thumb)
        {
            var index = thumb.Index;
            var card = thumb.Card;
            if (thumb.IsLongTouch)
            {
                // The time is refreshed before the detail opens because the detail is given the
                // deck validator and the state may have changed since the screen appeared.
                mDisplayTime = APIClock.Instance.Now;
                PresentNavigatablePosessionCardDetail(card as MutableCardModel, null, true, mDeckValidator, (toContent, targetCard) =>
                {
                }, (saledCard) =>
                {
                    // 駒の売却情報
                    if (saledCard != null)
                    {
                        // 削除は単一のみ
                        RemoveCard(saledCard);
                        mCardBoxView_mc.ReloadVisibleThumbnails();
                    }
                    else
                    {
                        mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                    }
                });
                return;
            }
            PushNextViewControllerIfPossible(card);
        }

        /// <summary>
        /// A thumbnail is enabled only if an evolution exists for its card at mDisplayTime.
        /// </summary>
        protected override void DelegateAppearCard(int index, CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);

            thumb.Enabled       = EvolutionValidator.ExistEvolutionCard(thumb.Card, mDisplayTime);
            thumb.CanEvolutionType = thumb.Card.CanEvolutionType;
        }

        /// <summary>
        /// Dropping the validator when a result flag is set makes the routine below fetch the deck
        /// list again; otherwise the cached validator is reused. The flags are cleared right after,
        /// so each result causes at most one refetch.
        /// </summary>
        private void StartAppearTask()
        {
            if (mResultStatus.CheckUpdateRequired())
            {
                mDeckValidator = null;
            }
            mResultStatus.Reset();
            mDisplayTime = APIClock.Instance.Now;

            MainScene.Instance.Lock(true);
            StopAppearTask();
            mAppearTask = Routine.Serial(
                // 所持駒一覧取得（駒箱の値は最新で無い可能性があるため、進化前の最後の処理で再度最新にする必要がある）
                mDeckValidator == null ? RetrieveDeckList() : Routine.Empty(),
                // 後片付け
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    // The time is taken again after the fetch so that thumbnails built by AddViews
                    // match the newly loaded data.
                    mDisplayTime = APIClock.Instance.Now;
                    AddViews();
                    CheckNavigationOptions();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddViews()
        {
            AddTabView();
            AddCardBoxView();
        }

        /// <summary>
        /// If navigation options name a card that is in the box, it is opened as if tapped. The
        /// options are then cleared so the automatic open is not repeated; a missing card leaves
        /// them set.
        /// </summary>
        private void CheckNavigationOptions()
        {
            if (CurrentNavigationOptions.CardUqId == null)
            {
                return;
            }
            var index = mDeckValidator.CardBox.SearchIndexByUqId(CurrentNavigationOptions.CardUqId);
            if (index < 0)
            {
                return;
            }
            PushNextViewControllerIfPossible(mDeckValidator.CardBox[index]);
            CurrentNavigationOptions = null;
        }

        private void PushNextViewControllerIfPossible(ImmutableCardModel targetCard)
        {
            // 進化可能レベルか？
            EvolutionValidator.ShowEvolveCardCheckAlertIfRequired(CameraHelper.AlertLayer, targetCard, mDisplayTime, (positive) =>
            {
                if (!positive)
                {
                    return;
                }
                // Flags are cleared before pushing so that only results from this new evolution
                // flow are reported back.
                mResultStatus.Reset();
                var card = targetCard as MutableCardModel;
                var count = card.GetEvolutionCardsCount(mDisplayTime);
                // Example: a card with two possible evolutions (count 2) gets the choice list,
                // while one with a single evolution goes straight to the evolution screen with no
                // evolution check and choice index 0.
                if (count > 1)
                {
                    PushEvolutionCardListViewController(card);
                }
                else
                {
                    PushEvolutionViewController(card);
                }
            });
        }

        private void PushEvolutionViewController(MutableCardModel targetCard)
        {
            // This view is hidden and the evolution screen is created in this controller's own
            // container, not in the navigation content view.
            mView_mc.visible = false;
            var vc = new EvolutionViewController(mContainer_mc, mDeckValidator, null, targetCard, 0, mResultStatus);
            NavigationController.PushViewController(vc);
        }

        private void PushEvolutionCardListViewController(MutableCardModel targetCard)
        {
            mView_mc.visible = false;
            var vc = new EvolutionCardListViewController(mContainer_mc, mDeckValidator, targetCard, mResultStatus);
            NavigationController.PushViewController(vc);
        }
    }
}
