/*
 * Builds the gacha result panel: card thumbnails laid out as a 3-4-3 grid, an eleventh thumbnail
 * on a separate plate when the draw has exactly eleven cards, and a back button whose height
 * depends on that count. The constructor stores the callbacks, builds the children and lays them
 * out, then starts the reveal. The panel pops in from scale zero, then ShowNextCard turns the
 * thumbnails face up in card order through a chain of timeouts. A first-get card stops the chain
 * and hands its index to mFirstGetCallback, and the reveal goes on only when ShowNextCard is
 * called again. The plates accept taps only after every card is shown, at which point the
 * completion callback fires once.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
    public class GachaResultView : AppDisplayObjectContainer
    {
        // ガチャの種類によってボタンの位置を変えるためのもの、参照のみ
        private const int MAX_COUNT = 11;
        private const int BACK_BTN_Y_IF_11 = 1044;
        private const int BACK_BTN_Y_IF_10 = 828;

        /// <summary>
        /// Holds the id of the pending reveal timeout, which ShowNextCard and Destroy cancel
        /// through ClearAnimationTimer.
        /// </summary>
        private int mAnimationTimerId;
        private List<ImmutableCardModel> mCards;
        private List<CardThumbnail> mCardThumbs;
        private int mCardIndex;
        private System.Action<int> mFirstGetCallback;
        private System.Action mShowCompleteCallback;
        private System.Action mBackCallback;
        private System.Action<int> mCardSelectCallback;

        private UIShiftDownButton mBackButton;
        private AppDisplayObjectContainer mContainer_mc;
        private MovieClip mPlate_1_mc;
        private MovieClip mPlate_10_mc;

        public GachaResultView(List<ImmutableCardModel> cards, System.Action<int> firstGetCallback, System.Action showCompleteCallback, System.Action backCallback, System.Action<int> cardSelectCallback)
        {
            mCards = cards;
            mFirstGetCallback = firstGetCallback;
            mShowCompleteCallback = showCompleteCallback;
            mBackCallback = backCallback;
            mCardSelectCallback = cardSelectCallback;

            // AddChildren must run first because Layout moves mAsset_mc and creates mContainer_mc,
            // which Show then tweens.
            AddChildren();
            Layout();
            Show();
        }

        public override void Destroy()
        {
            // The callbacks are cleared first, so a queued timeout that still fires finds
            // mFirstGetCallback null and does not call out to the owner.
            mShowCompleteCallback = null;
            mFirstGetCallback = null;
            mBackCallback = null;
            mCardSelectCallback = null;

            mBackButton.Destroy();
            ClearAnimationTimer();

            mCards = null;
            mCardThumbs.ForEach(delegate (CardThumbnail thumb)
            {
                thumb.Destroy();
            });
            mCardThumbs = null;

            base.Destroy();
        }

        // カードを順に表示する
        public void ShowNextCard()
        {
            // Cancels any timeout still queued, so a call made during a pause cannot leave two
            // chains running.
            ClearAnimationTimer();

            if (mCards == null || mCardThumbs == null)
            {
                return;
            }

            // Past the last thumbnail, the plates become tappable and Complete fires its one-shot
            // callback.
            if (mCardIndex >= mCardThumbs.Count)
            {
                LockPlate(false);
                Complete();
                return;
            }

            CardThumbnail thumb = mCardThumbs[mCardIndex];
            thumb.ShowFront();
            FadeIn(thumb, 0.1f, 0.0f, false, "linear");

            if (thumb.Card.IsFirstGet)
            {
                // Copies the index before the increment below, because the timeout runs after
                // mCardIndex has already moved on.
                int index = mCardIndex;
                // Schedules no next step, so the reveal waits for another ShowNextCard call.
                mAnimationTimerId = ReversiD.Utils.Timer.SetTimeout(400.0f, delegate
                {
                    if (mFirstGetCallback != null)
                    {
                        mBackButton.ResetState();
                        mFirstGetCallback(index);
                    }
                }, "GachaResultAnimation If first get");
            }
            else
            {
                // Ordinary cards schedule the next step after the shorter 100 delay, so the chain
                // continues on its own.
                mAnimationTimerId = ReversiD.Utils.Timer.SetTimeout(100.0f, delegate
                {
                    mBackButton.ResetState();
                    ShowNextCard();
                }, "GachaResultAnimation");
            }

            mCardIndex++;
        }

        public void ReloadAtIndex(int index)
        {
            // The index is a card index, because thumbnails are added to mCardThumbs in card
            // order.
            mCardThumbs[index].Reload();
        }

        protected override void Layout()
        {
            base.Layout();

            Rect rect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            float scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

            // Scales by the width factor, then clamps the height while keeping the aspect. For
            // example, if the rect is 1000 high and the scaled asset is 1200 high, the height
            // becomes 1000 and scaleX copies the new scaleY.
            Scale(mAsset_mc, scaleX);

            if (mAsset_mc.height > rect.height)
            {
                mAsset_mc.height = rect.height;
                mAsset_mc.scaleX = mAsset_mc.scaleY;
            }

            mAsset_mc.x = ((rect.width - mAsset_mc.width) * 0.5f) + rect.x;
            mAsset_mc.y = ((rect.height - mAsset_mc.height) * 0.5f) + rect.y;

            // The container sits at the asset's centre and the asset is offset by half its size,
            // so scaling the container grows the asset from its centre. The container starts at
            // scale zero for the pop-in in Show.
            mContainer_mc = new AppDisplayObjectContainer();
            addChild(mContainer_mc);
            mContainer_mc.x = mAsset_mc.x + (mAsset_mc.width * 0.5f);
            mContainer_mc.y = mAsset_mc.y + (mAsset_mc.height * 0.5f);
            mContainer_mc.addChild(mAsset_mc);
            mAsset_mc.x = -mAsset_mc.width * 0.5f;
            mAsset_mc.y = -mAsset_mc.height * 0.5f;
            Scale(mContainer_mc, 0.0f);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaResultView"));

            MovieClip backButtonMC = AsMovieClip(mAsset_mc, "back_btn");
            mBackButton = new UIShiftDownButton(backButtonMC, delegate (UIButton sender)
            {
                Back();
            }, null);
            backButtonMC.y = mCards.Count != MAX_COUNT ? BACK_BTN_Y_IF_10 : BACK_BTN_Y_IF_11;

            mBackButton.Update(6.0f);

            mPlate_10_mc = AsMovieClip(mAsset_mc, "plate_10_mc");

            mPlate_1_mc = AsMovieClip(mAsset_mc, "plate_1_mc");
            mPlate_1_mc.visible = (mCards.Count == MAX_COUNT);

            AddCards();
        }

        private void AddCards()
        {
            mCardThumbs = new List<CardThumbnail>();

            // Rows are 219 apart. Cards 0–2 sit at x 178, 397 and 616 with y 42. Cards 3–6 sit at
            // x 68, 287, 506 and 725 with y 258. Cards 7–9 repeat the first row's x values at y
            // 477. All ten are always created, so mCards needs at least ten entries.
            float space = 219.0f;
            int index = 0;
            for (int cnt = index; cnt < 3; cnt++)
            {
                CreateCardThumbnail(mPlate_10_mc, cnt, ((cnt - index) * space) + 178.0f, 42.0f);
            }

            index = 3;
            for (int cnt = index; cnt < 7; cnt++)
            {
                CreateCardThumbnail(mPlate_10_mc, cnt, ((cnt - index) * space) + 68.0f, 258.0f);
            }

            index = 7;
            for (int cnt = index; cnt < 10; cnt++)
            {
                CreateCardThumbnail(mPlate_10_mc, cnt, ((cnt - index) * space) + 178.0f, 477.0f);
            }

            // 1枚版
            if (mCards.Count == MAX_COUNT)
            {
                // Card index 10 sits alone on plate_1_mc.
                CreateCardThumbnail(mPlate_1_mc, MAX_COUNT - 1, 68.0f, 5.0f);
            }
        }

        private CardThumbnail CreateCardThumbnail(DisplayObjectContainer container, int index, float x, float y)
        {
            // The lambda captures this call's index, so each thumbnail reports its own card index
            // when tapped.
            CardThumbnail thumb = CardThumbnail.Create(delegate (CardThumbnail sender)
            {
                SelectCard(index);
            });
            container.addChild(thumb);
            thumb.x = x;
            thumb.y = y;
            thumb.Update(mCards[index], CardSort.GETTIME);
            // Thumbnails start face down, and ShowNextCard turns them over.
            thumb.ShowBack();
            mCardThumbs.Add(thumb);

            return thumb;
        }

        private void Back()
        {
            if (mBackCallback != null)
            {
                mBackCallback();
                // Cleared after the call, so repeated taps reach the owner only once.
                mBackCallback = null;
            }
        }

        private void SelectCard(int index)
        {
            if (mCardSelectCallback != null)
            {
                mCardSelectCallback(index);
            }
        }

        private void Show()
        {
            LockPlate(true);

            // Tweens the container from scale 0 to 1 over 0.4 after a 0.2 delay, then starts the
            // card chain.
            ScaleTo(mContainer_mc, 1.0f, 0.4f, 0.2f, true, "easeOutBack").OnComplete(delegate
            {
                ShowNextCard();
            });
        }

        private void Complete()
        {
            if (mShowCompleteCallback != null)
            {
                mShowCompleteCallback();
                mShowCompleteCallback = null;
            }
        }

        private void LockPlate(bool isLock)
        {
            mPlate_1_mc.mouseEnabled = !isLock;
            mPlate_10_mc.mouseEnabled = !isLock;
        }

        private void ClearAnimationTimer()
        {
            ReversiD.Utils.Timer.ClearTimeout(mAnimationTimerId);
        }
    }
}
