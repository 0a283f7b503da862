/*
 * Shows one card evolution: the base card's status near the top, the evolved card's status lower
 * down, a row of needed-item thumbnails, an exec button and a reason label. User actions go out
 * through the constructor's callbacks; the view does not change the models it holds.
 * CheckEvolution asks EvolutionValidator why evolving is blocked, enables the exec button only on
 * OK, and otherwise shows the matching reason frame. It runs once while the view is built and
 * again after each UpdateNeedItems. Tapping a needed item that has an evolution item opens a
 * tooltip, and the next stage mouse-down hides it; any other needed item goes straight to the item
 * callback.
 */
using pumpkin.display;
using pumpkin.events;
using TouchScript.Gestures;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class EvolutionView : AppDisplayObjectContainer
    {
        private Action<ImmutableCardModel, bool> mSelectBaseCardCallback;
        private Action<ImmutableCardModel, bool> mSelectEvolutionCardCallback;
        /// <summary>
        /// Receives the needed item's index and whether the tap was a long touch.
        /// </summary>
        private Action<int, bool> mSelectNeedItemCallback;
        private Action mEvolveCallback;

        private ImmutableCardModel mBaseCard;
        private ImmutableEvolutionCardModel mEvolutionCard;

        /// <summary>
        /// Parallel lists: entry i of mItemThumbs and mItemButtons belong to NeedItems[i], so
        /// indexes from a thumbnail or the tooltip address both lists.
        /// </summary>
        private List<Thumbnail> mItemThumbs;
        private List<UIShiftDownButton> mItemButtons;
        private UIButton mExecButton;

        private EvolutionCardStatusCell mBaseCardStatus_mc;
        private EvolutionCardStatusCell mEvolutionCardStatus_mc;
        private MovieClip mNeedItems_mc;
        private EvolutionItemTooltip mEvoItemTooltip_mc;
        private BlinkView mReason_mc;

        public EvolutionView(ImmutableCardModel baseCard, ImmutableEvolutionCardModel evolutionCard, Action<ImmutableCardModel, bool> selectBaseCardCallback, Action<ImmutableCardModel, bool> selectEvolutionCardCallback, Action<int, bool> selectNeedItemCallback, Action evolveCallback)
        {
            mBaseCard = baseCard;
            mEvolutionCard = evolutionCard;
            mSelectBaseCardCallback = selectBaseCardCallback;
            mSelectEvolutionCardCallback = selectEvolutionCardCallback;
            mSelectNeedItemCallback = selectNeedItemCallback;
            mEvolveCallback = evolveCallback;

            AddChildren();
        }

        public override void Destroy()
        {
            mBaseCardStatus_mc.Destroy();
            mEvolutionCardStatus_mc.Destroy();
            RemoveEvoItemTooltip();
            RemoveReason();
            RemoveNeedItems();
            base.Destroy();
        }

        public void ReloadBeforeCard()
        {
            mBaseCardStatus_mc.ReloadThumb();
        }

        /// <summary>
        /// The cast holds because AddNeedItems only ever adds EvolutionNeedItemThumbnail instances;
        /// the counts are refreshed before the validator runs again.
        /// </summary>
        public void UpdateNeedItems()
        {
            mItemThumbs.ForEach(delegate(Thumbnail thumb) {
                (thumb as EvolutionNeedItemThumbnail).UpdateCount();
            });
            CheckEvolution();
        }

        public float GetAssetY()
        {
            return mAsset_mc.y;
        }

        protected override void Layout()
        {
            // The base layout runs first; both status thumbnails are then hidden while the asset
            // is centred in the area that excludes the nav bar, and shown again after.
            base.Layout();

            mBaseCardStatus_mc.SetVisibleThumb(false);
            mEvolutionCardStatus_mc.SetVisibleThumb(false);

            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);

            mBaseCardStatus_mc.SetVisibleThumb(true);
            mEvolutionCardStatus_mc.SetVisibleThumb(true);
        }

        private void AddChildren()
        {
            MovieClip asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "EvolutionView");
            // Stops all timelines so the asset's clips stay on their current frames until code
            // moves them.
            asset_mc.stopAll();
            AddAsset(asset_mc);

            AddBaseCardStatus();
            AddNeedItems();
            AddEvolutionCardStatus();
            AddEvoItemTooltip();
            // Order matters: the reason label and exec button must exist before CheckEvolution,
            // which sets both of them.
            AddReason();

            InitExecButton();
            CheckEvolution();
            Layout();
        }

        private void AddReason()
        {
            // Guard makes a repeated call a no-op instead of wrapping the same clip twice.
            if (mReason_mc != null) return;

            mReason_mc = new BlinkView(AsMovieClip(mAsset_mc, "reason_mc"));
            mAsset_mc.addChild(mReason_mc);
        }

        private void RemoveReason()
        {
            if (mReason_mc != null)
            {
                mReason_mc.Destroy();
                mAsset_mc.removeChild(mReason_mc);
                mReason_mc = null;
            }
        }

        private void CheckEvolution()
        {
            EvolveDisableReason reason = EvolutionValidator.GetEvolutionDisableReason(mBaseCard, mEvolutionCard);
            bool ok = reason == EvolveDisableReason.OK;
            mExecButton.Enabled = ok;
            mReason_mc.visible = !ok;
            // The reason enum's numeric value is used directly as the frame number, so the clip's
            // frames must follow the enum's order.
            mReason_mc.AssetAsMovieClip.gotoAndStop((int)reason);
            // Only the missing-items reason blinks; every other reason, OK included, stops any
            // blinking left from an earlier check.
            if (reason == EvolveDisableReason.SELECT_NEED_ITEMS) {
                mReason_mc.BlinkAlpha(3f, 0f, 1f);
            } else {
                mReason_mc.StopBlinkAlpha();
            }
        }

        private void AddBaseCardStatus()
        {
            mBaseCardStatus_mc = new EvolutionCardStatusCell(
                (sender, isLongTouch) => {
                    mSelectBaseCardCallback(mBaseCard, isLongTouch);
                }
            );
            mBaseCardStatus_mc.y = 20f;
            // Index 0 puts the base card's status behind the other children of the asset.
            mAsset_mc.addChildAt(mBaseCardStatus_mc, 0);
            mBaseCardStatus_mc.Update(EvolutionType.UNKNOWN, mBaseCard);
        }

        private void AddEvolutionCardStatus()
        {
            mEvolutionCardStatus_mc = new EvolutionCardStatusCell(
                (sender, isLongTouch) => {
                    mSelectEvolutionCardCallback(mEvolutionCard.Card, isLongTouch);
                }
            );
            // Fixed offset in asset coordinates; the base card's status sits at 20 above it.
            mEvolutionCardStatus_mc.y = 680f;
            mAsset_mc.addChild(mEvolutionCardStatus_mc);
            mEvolutionCardStatus_mc.Update(mEvolutionCard.EvoType, mEvolutionCard.Card);
        }

        private void AddNeedItems()
        {
            mNeedItems_mc = AsMovieClip(mAsset_mc, "needItems_mc");
            mItemThumbs = new List<Thumbnail>();
            mItemButtons = new List<UIShiftDownButton>();
            int countIndex = 0;
            foreach(var needItem in mEvolutionCard.NeedItems) {
                var thumb_mc = new EvolutionNeedItemThumbnail();
                thumb_mc.Update(needItem);
                // Thumbnails are spaced 219 units apart from 66: index 0 at 66, index 2 at 504.
                thumb_mc.x = countIndex * 219 + 66;
                thumb_mc.y = 10f;
                thumb_mc.Index = countIndex;
                mNeedItems_mc.addChild(thumb_mc);
                mItemThumbs.Add(thumb_mc);

                // The tag set below carries the needed item into the handler. Items with an
                // evolution item open the tooltip; the rest report their index and long-touch
                // state to the item callback.
                var btn = new UIShiftDownButton(thumb_mc, (sender) => {
                    var selectedNeedItem = sender.Tag as ImmutableEvolutionNeedItemModel;
                    if (selectedNeedItem.EvoItem != null) {
                        ShowEvoItemTooltip(thumb_mc);
                    } else {
                        mSelectNeedItemCallback(thumb_mc.Index, sender.IsLongTouch);
                    }
                });
                // Long touch is allowed only when the needed item refers to a card.
                btn.EnabledLongTouch = (needItem.Card != null);
                btn.Tag = needItem;
                btn.DisabledColor = Color.white;
                mItemButtons.Add(btn);

                countIndex++;
            }
        }

        private void RemoveNeedItems()
        {
            if (mItemThumbs != null) {
                mItemThumbs.ForEach(delegate(Thumbnail thumb) {
                    thumb.Destroy();
                });
                mItemThumbs = null;
            }
            if (mItemButtons != null) {
                mItemButtons.ForEach(delegate(UIShiftDownButton btn) {
                    btn.Destroy();
                });
                mItemButtons = null;
            }
        }

        private void AddEvoItemTooltip()
        {
            if (mEvoItemTooltip_mc != null) return;

            mEvoItemTooltip_mc = new EvolutionItemTooltip(false);
            // The tooltip's coin button at 270 reports the index of the item the tooltip is
            // showing, always as a short touch, and only when an item callback was given.
            mEvoItemTooltip_mc.SetReverseCoinButton(270f, delegate() {
                if (mSelectNeedItemCallback != null) {
                    mSelectNeedItemCallback(mEvoItemTooltip_mc.ItemIndex, false);
                }
            });
            mAsset_mc.addChild(mEvoItemTooltip_mc);
        }

        private void RemoveEvoItemTooltip()
        {
            if (mEvoItemTooltip_mc != null) {
                // The stage listener is removed before the tooltip is destroyed, so later stage
                // presses no longer reach HideEvoItemTooltip.
                mEvoItemTooltip_mc.stage.removeEventListener(MouseEvent.MOUSE_DOWN, OnStageMouseDown);
                mEvoItemTooltip_mc.Destroy();
                mAsset_mc.removeChild(mEvoItemTooltip_mc);
                mEvoItemTooltip_mc = null;
            }
        }

        /// <summary>
        /// Places the tooltip relative to the thumbnail (85 right, 30 up, plus the row's own
        /// offset) and disables that item's button while the tooltip is open. The next mouse-down
        /// anywhere on the stage closes it through OnStageMouseDown.
        /// </summary>
        private void ShowEvoItemTooltip(Thumbnail thumb_mc)
        {
            var itemIndex = thumb_mc.Index;
            var item = mEvolutionCard.NeedItems[itemIndex];
            float posX = mNeedItems_mc.x + thumb_mc.x + 85f;
            float posY = mNeedItems_mc.y + thumb_mc.y - 30f;
            mEvoItemTooltip_mc.Update(item.EvoItem.Id, posX, posY);
            mEvoItemTooltip_mc.ItemIndex = itemIndex;
            // The coin button is enabled only when the item can be bought at the API clock's
            // current time.
            mEvoItemTooltip_mc.ReverseCoinEnabled = item.Purchasable(APIClock.Instance.Now);
            mEvoItemTooltip_mc.stage.addEventListener(MouseEvent.MOUSE_DOWN, OnStageMouseDown);
            mItemButtons[itemIndex].Enabled = false;
        }

        private void HideEvoItemTooltip()
        {
            // Re-enables the button that ShowEvoItemTooltip disabled, found again through the
            // index stored on the tooltip.
            mItemButtons[mEvoItemTooltip_mc.ItemIndex].Enabled = true;
            // Resets the tooltip with no item id and a zero position.
            mEvoItemTooltip_mc.Update(null, 0f, 0f);
            mEvoItemTooltip_mc.stage.removeEventListener(MouseEvent.MOUSE_DOWN, OnStageMouseDown);
        }

        private void OnStageMouseDown(CEvent e)
        {
            HideEvoItemTooltip();
        }

        private void InitExecButton()
        {
            var execBtn_mc = AsMovieClip(mAsset_mc, "exec_btn");
            // Pressing runs the evolve callback; whether the button is enabled is decided by
            // CheckEvolution.
            mExecButton = new UIShiftDownButton(execBtn_mc, delegate(UIButton sender) {
                mEvolveCallback();
            });
            mExecButton.EnabledFrame = true;
            mExecButton.DisabledColor = Color.white;
        }
    }
}
