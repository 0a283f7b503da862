/*
 * Shows one item needed for an evolution. The view has a child thumbnail, a "now/required" count
 * label and a hand pointer. The child thumbnail is built from an evolution item when the model has
 * one, and from its display card otherwise. Update stores the model, rebuilds the child thumbnail,
 * refreshes the count, then starts or stops the blink. UpdateCount reads both mNeedItem and
 * mThumb_mc, so Update must run before it. Blinking is driven by an ENTER_FRAME listener on this
 * object.
 */
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;
using System;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class EvolutionNeedItemThumbnail : Thumbnail
    {
        private ImmutableEvolutionNeedItemModel mNeedItem;
        /// <summary>
        /// Count label inside the asset at (90, 190); Update(now, required) on it picks the red or
        /// black number style.
        /// </summary>
        private EvolutionNeedItemRequiredCount mRequiredCount_mc;

        private Thumbnail mThumb_mc;
        /// <summary>
        /// Hand pointer added to this object rather than to the asset, so swapping the asset's
        /// child thumbnail never touches it; it stays hidden unless blinking.
        /// </summary>
        private MovieClip mHand_mc;

        public EvolutionNeedItemThumbnail()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            // Stops the per-frame handler first, because that handler reads mThumb_mc and
            // mHand_mc.
            StopBlink();

            if (this.mThumb_mc != null)
            {
                this.mThumb_mc.Destroy();
            }

            if (this.mRequiredCount_mc != null)
            {
                this.mRequiredCount_mc.Destroy();
            }

            base.Destroy();
        }

        public void Update(ImmutableEvolutionNeedItemModel needItem)
        {
            this.mNeedItem = needItem;

            // Detaches the previous child thumbnail from the asset before a new one takes its
            // place.
            if (this.mThumb_mc != null)
            {
                this.mAsset_mc.removeChild(this.mThumb_mc);
            }

            if (needItem.EvoItem != null)
            {
                this.mThumb_mc = CreateEvoItemThumbnailForNeedItem(needItem.EvoItem);
            }
            else
            {
                this.mThumb_mc = CreateCardThumbnailForNeedItem(needItem.GetDisplayCard());
            }

            // The new thumbnail goes into the asset, where the count label already sits.
            this.mAsset_mc.addChild(this.mThumb_mc);

            UpdateCount();

            // Blinks only when the count is enough and the item is not yet ready-completed; a
            // short item or a completed one stays still with the hand hidden.
            if (!this.mNeedItem.IsShort && !this.mNeedItem.IsReadyCompleted())
            {
                StartBlink();
            }
            else
            {
                StopBlink();
            }
        }

        public void UpdateCount()
        {
            // mNeedItem must already be set by Update, otherwise this dereferences null.
            this.mRequiredCount_mc.Update(this.mNeedItem.Count, this.mNeedItem.NeedCount);

            if (this.mNeedItem.IsShort)
            {
                // Dims a short item to about 35% grey; otherwise restores the base class's normal
                // colour.
                this.mThumb_mc.colorTransform = new Color(0.3529412f, 0.3529412f, 0.3529412f);
            }
            else
            {
                this.mThumb_mc.colorTransform = NORMAL_COLOR;
            }
        }

        override protected void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            // The asset must exist first, because AddRequiredCount adds to mAsset_mc.
            AddAsset(null);
            AddRequiredCount();
            AddHand();
        }

        private void AddRequiredCount()
        {
            this.mRequiredCount_mc = new EvolutionNeedItemRequiredCount();
            this.mAsset_mc.addChild(this.mRequiredCount_mc);
            this.mRequiredCount_mc.x = 90;
            this.mRequiredCount_mc.y = 190;
        }

        private EvolutionItemThumbnail CreateEvoItemThumbnailForNeedItem(ImmutableEvolutionItemModel evoItem)
        {
            var thumb = new EvolutionItemThumbnail();
            thumb.Update(evoItem);
            return thumb;
        }

        private CardThumbnail CreateCardThumbnailForNeedItem(BraleZo.ReversiD.Models.ImmutableCardModel card)
        {
            CardThumbnail thumb = CardThumbnail.Create();
            thumb.Update(card, CardSort.RARITY);
            return thumb;
        }

        private void AddHand()
        {
            this.mHand_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "Hand");
            this.addChild(this.mHand_mc);
            this.mHand_mc.x = 80;
            this.mHand_mc.y = 116;
            // Shrinks the hand to 62% of its clip size.
            Scale(this.mHand_mc, 0.62f);
            this.mHand_mc.visible = false;
        }

        private void StartBlink()
        {
            this.mHand_mc.visible = true;
            // Each frame the thumbnail alpha follows BlinkView.GetBlinkValue(3f) and the hand bobs
            // with it: alpha 0 puts it at y 110, alpha 1 at y 125, overriding the 116 set in
            // AddHand.
            this.addEventListener(CEvent.ENTER_FRAME, (e) =>
            {
                this.mThumb_mc.alpha = BlinkView.GetBlinkValue(3f);
                this.mHand_mc.y = 110f + this.mThumb_mc.alpha * 15;
            });
        }

        private void StopBlink()
        {
            this.mHand_mc.visible = false;
            // Drops every ENTER_FRAME listener on this object, not only the blink lambda.
            this.removeAllEventListeners(CEvent.ENTER_FRAME);
        }
    }
}
