/*
 * Entry screen where the player chooses the white or black team. Each entry button reports its
 * team through the callback given to SetEntryCallback. Each button holds a piece clip taken from
 * the custom SWF names. The asset's guide clips are hidden and replaced by stitched frame views.
 * SetWhiteTeamInfo and SetBlackTeamDetail each build one side's reward label and team detail
 * inside the "details" clip, destroying any earlier ones first. Destroy clears the callback, then
 * tears down buttons, labels and details.
 */
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    public class BWMatchBattleTermEntryView : AppDisplayObjectContainer
    {
        /// <summary>
        /// SWF name list passed to LinkageSWF when creating the Piece_W and Piece_B clips.
        /// </summary>
        private string[] mCustomSwfName = null;
        private UIShiftDownButton mBlackEntry_btn = null;
        private UIShiftDownButton mWhiteEntry_btn = null;
        private System.Action<BWMatchTeam> mEntryCallback = null;
        private BWMatchEntryViewTeamDetail mWhiteDetail_mc = null;
        private BWMatchEntryViewTeamDetail mBlackDetail_mc = null;
        private BWMatchRewardLabel mWhiteRewardLabel_mc = null;
        private BWMatchRewardLabel mBlackRewardLabel_mc = null;
        private MovieClip mDetails_mc = null;
        
        public BWMatchBattleTermEntryView(string[] customSwfName)
        {
            this.mCustomSwfName = customSwfName;
            // Built in the constructor, so mDetails_mc exists before either team setter is called.
            AddChildren();
        }
        
        public override void Destroy()
        {
            // Cleared first, so a button press during teardown reaches no caller.
            mEntryCallback = null;
            if (mWhiteEntry_btn != null)
            {
                mWhiteEntry_btn.Destroy();
            }
            if (mBlackEntry_btn != null)
            {
                mBlackEntry_btn.Destroy();
            }
            RemoveMainRewardLabel(mWhiteRewardLabel_mc);
            RemoveMainRewardLabel(mBlackRewardLabel_mc);
            RemoveWhiteTeamDetail();
            RemoveBlackTeamDetail();
            base.Destroy();
        }

        public void SetEntryCallback(System.Action<BWMatchTeam> entryCallback)
        {
            this.mEntryCallback = entryCallback;
        }
        
        public void SetWhiteTeamInfo(ImmutableRewardModel mainReward, int maxCost, DeckMaster deckMaster, ImmutableFriendListModel friendList, int friendCount, System.Action friendCallback)
        {
            MovieClip detail_mc = AppDisplayObjectContainer.AsMovieClip(mDetails_mc, "w_detail");
            // Any earlier label for this side is destroyed before a new one is created, so
            // repeated calls replace the label.
            RemoveMainRewardLabel(mWhiteRewardLabel_mc);
            mWhiteRewardLabel_mc = AddMainRewardLabel(mDetails_mc, mainReward, BWMatchTeam.W);
            // Offset from the w_detail clip within the same container. Example: a detail clip at
            // (100, 200) puts the label at (120, 263).
            mWhiteRewardLabel_mc.x = detail_mc.x + 20;
            mWhiteRewardLabel_mc.y = detail_mc.y + 63;
            RemoveWhiteTeamDetail();
            mWhiteDetail_mc = new BWMatchEntryViewTeamDetail(detail_mc, BWMatchTeam.W, maxCost, deckMaster, friendList, friendCount, friendCallback);
            // Index 0 keeps the detail below the reward label, which was appended on top.
            mDetails_mc.addChildAt(mWhiteDetail_mc, 0);
        }
        
        public void SetBlackTeamDetail(ImmutableRewardModel mainReward, int maxCost, DeckMaster deckMaster, ImmutableFriendListModel friendList, int friendCount, System.Action friendCallback)
        {
            MovieClip detail_mc = AppDisplayObjectContainer.AsMovieClip(mDetails_mc, "b_detail");
            RemoveMainRewardLabel(mBlackRewardLabel_mc);
            mBlackRewardLabel_mc = AddMainRewardLabel(mDetails_mc, mainReward, BWMatchTeam.B);
            // Same offset rule as the white side, taken from the b_detail clip.
            mBlackRewardLabel_mc.x = detail_mc.x + 20;
            mBlackRewardLabel_mc.y = detail_mc.y + 63;
            RemoveBlackTeamDetail();
            mBlackDetail_mc = new BWMatchEntryViewTeamDetail(detail_mc, BWMatchTeam.B, maxCost, deckMaster, friendList, friendCount, friendCallback);
            mDetails_mc.addChildAt(mBlackDetail_mc, 0);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BattleTermEntryView"));
            mDetails_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "details");
            
            MovieClip w_entry_btn = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "w_entry_btn");
            // The callback is read at press time, so SetEntryCallback may be called after
            // construction.
            mWhiteEntry_btn = new UIShiftDownButton(w_entry_btn, delegate(UIButton sender) {
                    if (mEntryCallback != null)
                    {
                        mEntryCallback(BWMatchTeam.W);
                    }
                }
            );
            // The piece clip goes into the button's "container" child, so it appears inside the
            // button.
            MovieClip w_piece_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_W");
            MovieClip w_container_mc = AppDisplayObjectContainer.AsMovieClip(w_entry_btn, "container");
            w_container_mc.addChild(w_piece_mc);
            
            MovieClip b_entry_btn = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "b_entry_btn");
            mBlackEntry_btn = new UIShiftDownButton(b_entry_btn, delegate(UIButton sender) {
                    if (mEntryCallback != null)
                    {
                        mEntryCallback(BWMatchTeam.B);
                    }
                }
            );
            MovieClip b_piece_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_B");
            MovieClip b_container_mc = AppDisplayObjectContainer.AsMovieClip(b_entry_btn, "container");
            b_container_mc.addChild(b_piece_mc);
            
            // ガイド
            AddHalfStitchedFrameViewWithGuide("w_guideframe", mAsset_mc, ColorUtils.HexToColor(0xC2C2C2));
            AddHalfStitchedFrameViewWithGuide("b_guideframe", mAsset_mc, ColorUtils.HexToColor(0x222020));
        }
        
        private StitchedFrameView AddHalfStitchedFrameViewWithGuide(string guideName, DisplayObject target, UnityEngine.Color color)
        {
            MovieClip guide_mc = AppDisplayObjectContainer.AsMovieClip(target, guideName);
            // The view takes the guide's height and half width type, and sits at index 0 of the
            // guide's parent, behind its siblings.
            StitchedFrameView view = new StitchedFrameView(guide_mc.height, color, StitchedFrameView.WidthType.HALF);
            guide_mc.parent.addChildAt(view, 0);
            // Converts the guide's centre-based position to a top-left corner. Example: a guide at
            // (300, 100), sized 200×80, gives (200, 60). The guide itself is then hidden.
            view.x = guide_mc.x -  guide_mc.width / 2;
            view.y = guide_mc.y - guide_mc.height / 2;
            guide_mc.visible = false;
            return view;
        }
        
        private void RemoveWhiteTeamDetail()
        {
            if (mWhiteDetail_mc != null)
            {
                mWhiteDetail_mc.Destroy();
                // The detail was added to mDetails_mc, so it is removed from its own parent after
                // it is destroyed.
                mWhiteDetail_mc.parent.removeChild(mWhiteDetail_mc);
                mWhiteDetail_mc = null;
            }
        }
        
        private void RemoveBlackTeamDetail()
        {
            if (mBlackDetail_mc != null)
            {
                mBlackDetail_mc.Destroy();
                mBlackDetail_mc.parent.removeChild(mBlackDetail_mc);
                mBlackDetail_mc = null;
            }
        }
        
        private BWMatchRewardLabel AddMainRewardLabel(DisplayObjectContainer container, ImmutableRewardModel mainReward, BWMatchTeam team)
        {
            // The label is appended on top of the container's existing children.
            BWMatchRewardLabel rewardLabel = new BWMatchRewardLabel(mainReward, team);
            container.addChild(rewardLabel);
            return rewardLabel;
        }
        
        private void RemoveMainRewardLabel(BWMatchRewardLabel rewardLabel)
        {
            if (rewardLabel != null)
            {
                rewardLabel.Destroy();
                rewardLabel = null;
            }
        }
    }
}
