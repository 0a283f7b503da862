/*
 * Lists the possible evolution results of one target card, then pushes the evolution screen for
 * the chosen entry. On appearance it first returns to the previous screen if an evolution has
 * already been done or the target is no longer in the validator's box. Otherwise, with the scene
 * locked, it loads the cell SWF and fetches the evolution check once, then builds a list with one
 * cell per entry. Tapping a cell's card shows that result card's detail. Choosing an entry passes
 * the check, its index and the shared result status on to the evolution screen.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class EvolutionCardListViewController : AppViewController
    {
        /// <summary>
        /// This status is shared with the parent card box controller and the evolution screen; once
        /// EvolutedCard is set, this screen pops itself the next time it appears.
        /// </summary>
        private EvolutionResultStatus mResultStatus;
        private DeckValidator mDeckValidator;
        private MutableCardModel mTargetCard;
        /// <summary>
        /// Fetched once and reused across appearances; its EvolutionCards list provides both the
        /// cell count and each cell's content by index.
        /// </summary>
        private MutableEvolutionCheckModel mEvolutionCheck;
        private ListView<EvolutionCardStatusCell> mListView_mc;

        public EvolutionCardListViewController(DisplayObjectContainer container, DeckValidator deckValidator, MutableCardModel targetCard, EvolutionResultStatus resultStatus)
            : base(container)
        {
            Content = Content.CARD_BOX_EVOLUTION_LIST;
            Title = "進化 合成";
            mDeckValidator = deckValidator;
            mTargetCard = targetCard;
            mResultStatus = resultStatus;
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // When returning from a finished evolution, the target card or the choices may no
            // longer be valid, so the screen pops back without appearing.
            if (mResultStatus.EvolutedCard || !mDeckValidator.ExistCard(mTargetCard.UqId))
            {
                Back();
                return;
            }
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveListView();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            mAppearTask = Routine.Serial(
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL),
                RetrieveEvolutionCheck(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddListView();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        /// <summary>
        /// Returns at once if the check was fetched before. Otherwise it sends the request and
        /// polls each frame until the success callback stores the result. On an API error the scene
        /// is unlocked, and closing the alert pops this screen.
        /// </summary>
        private IEnumerator RetrieveEvolutionCheck()
        {
            // 1度取ってきたら更新しない
            if (mEvolutionCheck != null)
            {
                yield break;
            }
            var api = new CardBoxEvolutionCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, originalCard, check) =>
                {
                    mEvolutionCheck = check;
                },
                (sender, apiError) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                    {
                        Back();
                    });
                }
            );
            api.Send(mTargetCard);
            while (mEvolutionCheck == null)
            {
                yield return null;
            }
        }

        private void AddListView()
        {
            RemoveListView();
            mListView_mc = new ListView<EvolutionCardStatusCell>(null, CreateEvolutionCardStatusCell, UpdateEvolutionCardStatusCell);
            // Lays the list out over the area below the tab and navigation bars; the arguments
            // after the rectangle are numeric layout values passed to ListView.
            mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 50, 30, 30, 0);
            var selectBalloonMc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "MessageSelect");
            // The selection message clip is placed inside the scroll view, so it scrolls with the
            // cells.
            mListView_mc.AddScrollViewChild(selectBalloonMc, 40, 100);
            mListView_mc.UpdateCellCount(mEvolutionCheck.EvolutionCards.Count);
            mView_mc.addChild(mListView_mc);
        }

        private EvolutionCardStatusCell CreateEvolutionCardStatusCell()
        {
            var cell = new EvolutionCardStatusCell((sender, isLongTouch) =>
            {
                var index = sender.Index;
                var card = mEvolutionCheck.EvolutionCards[index].Card;
                // The result card is copied into a mutable model before being shown as someone
                // else's card; the entry in the evolution check is not passed to the detail.
                var mutableCard = card.CopyAsMutableCardModel();
                PresentOthersCardDetail(mutableCard);
            }, (sender) =>
            {
                var index = sender.Index;
                PushEvolutionViewController(index);
            });
            return cell;
        }

        /// <summary>
        /// Cells are reused, so each update reads the entry again by the cell's current index.
        /// </summary>
        private void UpdateEvolutionCardStatusCell(EvolutionCardStatusCell cell)
        {
            var model = mEvolutionCheck.EvolutionCards[cell.Index];
            cell.Update(model.EvoType, model.Card);
        }

        private void RemoveListView()
        {
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        /// <summary>
        /// Unlike the direct path from the card box, the evolution check and the chosen index go
        /// with the push so the evolution screen knows which result was picked.
        /// </summary>
        private void PushEvolutionViewController(int index)
        {
            var vc = new EvolutionViewController(NavigationController.ContentView, mDeckValidator, mEvolutionCheck, mTargetCard, index, mResultStatus);
            NavigationController.PushViewController(vc);
        }

        private void Back()
        {
            NavigationController.PopViewController();
        }
    }
}
