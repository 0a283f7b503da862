/*
 * Fills one team's panel on the entry screen from an asset clip that already exists. It sets the
 * background frame by team, places optional deck-master and max-cost labels and one label per
 * friend on hidden placeholder clips, and adds a friend button that shows the friend count. The
 * max-cost label goes into the second slot only when a deck-master label was made, so the
 * deck-master label must be added first. `Destroy` removes every child it created before calling
 * the base.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    //-------------------------------------------------------------------------
    // BWMatchEntryViewTeamDetail
    //-------------------------------------------------------------------------
    public class BWMatchEntryViewTeamDetail : AppDisplayObjectContainer
    {
        private BWMatchTeam mTeam;
        private int mMaxCost;
        private DeckMaster mDeckMaster;
        private ImmutableFriendListModel mFriendList;
        private int mFriendCount;
        private Action mFriendCallback;
        
        private UIShiftDownButton mFriend_btn;
        private List<BWMatchFriendLabel> mFriendLabelList = new List<BWMatchFriendLabel>();

        private BWMatchMaxCostLabel mMaxCostLabel_mc;
        private BWMatchDeckMasterLabel mDeckMasterLabel_mc;

        /// <summary>
        /// `friendCount` is stored apart from `friendList`, so the number on the button need not
        /// equal the number of friend labels shown.
        /// </summary>
        public BWMatchEntryViewTeamDetail(MovieClip asset_mc, BWMatchTeam team, int maxCost, DeckMaster deckMaster, ImmutableFriendListModel friendList, int friendCount, Action friendCallback) : base(asset_mc) {
            mTeam = team;
            mMaxCost = maxCost;
            mDeckMaster = deckMaster;
            mFriendList = friendList;
            mFriendCount = friendCount;
            mFriendCallback = friendCallback;

            AddChildren();
        }

        /// <summary>
        /// Children are destroyed and detached from `mAsset_mc` before the base tears down the
        /// asset.
        /// </summary>
        public override void Destroy() {
            RemoveDeckMasterLabel();
            RemoveMaxCostLabel();
            RemoveFriendLabelList();
            RemoveFriendButton();
            base.Destroy();
        }

        private void AddChildren() {
            // The team enum's integer value is used directly as the background frame number.
            AsMovieClip(mAsset_mc, "bg").gotoAndStop((int)mTeam);
            AddDeckMasterLabel();
            AddMaxCostLabel();
            AddFriendLabelList();
            AddFriendButton();

        }

        //-----------------------------------------------------------------
        // DeckMasterLabel：DeckMasterが設定されていれば起動
        //-----------------------------------------------------------------
        private void AddDeckMasterLabel() {
            if (mDeckMaster == DeckMaster.NONE) {
                return;
            }
            mDeckMasterLabel_mc = new BWMatchDeckMasterLabel(mDeckMaster, mTeam);
            mAsset_mc.addChild(mDeckMasterLabel_mc);
            
            // The placeholder only supplies a position and is hidden so it does not show under the
            // label.
            MovieClip placeholder_mc = AsMovieClip(mAsset_mc, "deck_placeholder_1");
            placeholder_mc.visible = false;
            
            mDeckMasterLabel_mc.x = placeholder_mc.x;
            mDeckMasterLabel_mc.y = placeholder_mc.y;
        }
        
        //-----------------------------------------------------------------
        // MaxCostLabel：MaxCost値が設定されていれば起動
        //-----------------------------------------------------------------
        private void AddMaxCostLabel() {
            if (mMaxCost <= 0) {
                return;
            }

            mMaxCostLabel_mc = new BWMatchMaxCostLabel(mMaxCost, mTeam);
            mAsset_mc.addChild(mMaxCostLabel_mc);

            // When there is no deck-master label, the max-cost label moves up into the first slot.
            MovieClip placeholder_mc = AsMovieClip(mAsset_mc, mDeckMasterLabel_mc != null ? "deck_placeholder_2" : "deck_placeholder_1");
            placeholder_mc.visible = false;

            mMaxCostLabel_mc.x = placeholder_mc.x;
            mMaxCostLabel_mc.y = placeholder_mc.y;
        }

        //-----------------------------------------------------------------
        // FriendLabel：FriendListが設定されていれば起動
        //-----------------------------------------------------------------
        private void AddFriendLabelList() {
            if (mFriendList == null) {
                return;
            }
            // Friend i goes into "friend_placeholder_(i+1)", so slots are numbered from 1, and the
            // asset needs one slot for each friend in the list.
            for (int i = 0, n = mFriendList.Count; i < n; i++) {
                int placeHolderIndex = i + 1;
                MovieClip placeholder_mc = AsMovieClip(mAsset_mc, "friend_placeholder_" + placeHolderIndex);
                placeholder_mc.visible = false;
                ImmutableFriendModel userData = mFriendList[i];
                BWMatchFriendLabel label_mc = new BWMatchFriendLabel(userData, mTeam);
                label_mc.x = placeholder_mc.x;
                label_mc.y = placeholder_mc.y;
                mAsset_mc.addChild(label_mc);
                mFriendLabelList.Add(label_mc);
            }
        }

        //-----------------------------------------------------------------
        // FriendButton
        //-----------------------------------------------------------------
        private void AddFriendButton() {
            MovieClip btn_mc = AsMovieClip(mAsset_mc, "friend_btn");

            
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ColorUtils.HexToColor(0xCCCCCC), 28, TextFieldAlign.CENTER, false, 1.2f);
            UnityTTFBitmapTextField label_txt = ReversidText.CreateField(format);
            // The text shows `mFriendCount` and spans the button's width, centered, 87 px from its
            // top.
            label_txt.text = String.Format("{0}人の戦友が参加中", mFriendCount);
            label_txt.width = btn_mc.width;
            label_txt.y = 87;
            btn_mc.addChild(label_txt);

            // The press checks the callback for null because `RemoveFriendButton` clears it.
            mFriend_btn = new UIShiftDownButton(btn_mc, (sender) => {
                if (mFriendCallback != null) {
                    mFriendCallback();
                }
            });
        }

        private void RemoveDeckMasterLabel() {
            if (mDeckMasterLabel_mc != null) {
                mDeckMasterLabel_mc.Destroy();
                mAsset_mc.removeChild(mDeckMasterLabel_mc);
                mDeckMasterLabel_mc = null;
            }
        }

        private void RemoveMaxCostLabel() {
            if (mMaxCostLabel_mc != null) {
                mMaxCostLabel_mc.Destroy();
                mAsset_mc.removeChild(mMaxCostLabel_mc);
                mMaxCostLabel_mc = null;
            }
        }

        private void RemoveFriendLabelList() {
            // Each friend label is destroyed and detached, and the list is then emptied, so a
            // second call does nothing.
            mFriendLabelList.ForEach((label_mc) => {
                label_mc.Destroy();
                mAsset_mc.removeChild(label_mc);
            });
            mFriendLabelList.Clear();
        }

        /// <summary>
        /// The callback is cleared even when no button exists.
        /// </summary>
        private void RemoveFriendButton() {
            if (mFriend_btn != null) {
                mFriend_btn.Destroy();
                mFriend_btn = null;
            }
            mFriendCallback = null;
        }
    }
}
