/*
 * Builds the top band of a card detail screen from a movie-clip asset. The constructor looks up
 * the base, rarity, label and flavor-text clips and creates the evolution-state icon. SetCard then
 * picks frames and label visibility from an ImmutableCardModel. UpdateDisplay builds the name and
 * number texts the first time it runs, fills them and shows them, so SetCard must come before it.
 * Reset hides the title again, and Destroy releases the name text and the flavor button.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class CardDetailViewHeader : AppDisplayObjectContainer
    {
        public const float PSD_HEIGHT = 127f;
        /// <summary>
        /// Read when the flavor-text button is tapped, not when the button is built, so it can be
        /// set or replaced at any time; while it is null a tap does nothing.
        /// </summary>
        public Action FlavorTextCallback;

        /// <summary>
        /// Set by SetCard and cleared by Reset and Destroy. UpdateDisplay reads it, so it must not
        /// be null when UpdateDisplay runs.
        /// </summary>
        private ImmutableCardModel mCard;
        private CharacterNameText mName_txt;
        private BitmapFontDisplay mNo_txt;

        private MovieClip mTitle_mc;
        private MovieClip mRarityIcon_mc;
        private MovieClip mCanEvolutionLabel_mc;
        private MovieClip mCanCombatLabel_mc;
        private MovieClip mCardType_mc;
        private MovieClip mBase_mc;
        private EvolutionStateIcon mEvolutionStateIcon_mc;
        private MovieClip mFlavorText_btn;
        private UIButton mFlavorTextButton;

        public CardDetailViewHeader(MovieClip asset) : base(asset)
        {
            AddChildren();
            Layout();
        }
        public override void Destroy()
        {
            // mName_txt only exists after the first UpdateDisplay, so it is checked before being
            // destroyed.
            if (mName_txt != null) { mName_txt.Destroy(); }
            mCard = null;
            mName_txt = null;
            mNo_txt = null;
            FlavorTextCallback = null;
            mFlavorTextButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// Hides the title but keeps its text children so the next UpdateDisplay can reuse them.
        /// mTitle_mc is still null before the first UpdateDisplay, hence the check.
        /// </summary>
        public void Reset()
        {
            if (mTitle_mc != null) { mTitle_mc.visible = false; }
            mCard = null;
        }

        public void SetCard(ImmutableCardModel card)
        {
            mCard = card;
            // Frames are chosen directly from the enum's integer value, so the tribe and rarity
            // enums must line up with the frame order in the asset.
            mBase_mc.gotoAndStop((int)mCard.Tribe);
            mRarityIcon_mc.gotoAndStop((int)mCard.RarityType);
            mEvolutionStateIcon_mc.Update(mCard.EvolutionState);
            // The icon's frame is updated even for UNKNOWN, but the icon is only shown for a known
            // evolution state.
            mEvolutionStateIcon_mc.visible = (mCard.EvolutionState != EvolutionType.UNKNOWN);
            // Both labels depend on the API clock's current time, so calling SetCard again later
            // can show or hide them differently for the same card.
            mCanEvolutionLabel_mc.visible = mCard.ExistEvolutionCardByType(APIClock.Instance.Now, EvolutionType.NORMAL);
            mCanCombatLabel_mc.visible = mCard.ExistEvolutionCardByType(APIClock.Instance.Now, EvolutionType.COMBAT);
            // On the first call this swaps the placeholder for a real icon; on later calls it only
            // changes the frame.
            AddCardType(card.CardType);
        }

        public void UpdateDisplay()
        {
            // Does nothing after the first call; otherwise it creates the hidden title container
            // and both texts.
            AddTitle();
            mName_txt.Text = mCard.Name_JP;
            // For example, ReferenceNo 12 gives "No.12".
            mNo_txt.String = "No." + mCard.ReferenceNo;
            mTitle_mc.visible = true;
        }

        public void SetVisibleFlavorTextIcon(bool isActive)
        {
            mFlavorText_btn.visible = isActive;
            // Turning off mouse input along with visibility keeps a hidden button from taking
            // taps.
            mFlavorText_btn.mouseEnabled = isActive;
        }

        private void AddChildren()
        {
            // NOTE: PSD上でy2pixelずれているので、修正する
            mAsset_mc.y = -2f;
            // Every later lookup reads from mAsset_mc, so the y shift above applies to all of
            // these parts.
            AddBase();
            AddRarityIcon();
            AddEvolutionStateIcon();
            AddCanEvolutionLabel();
            AddCanCombatLabel();
            AddFlavorTextButton();
        }

        private void AddBase()
        {
            mBase_mc = AsMovieClip(mAsset_mc, "bases_mc");
            // Stopped so the base stays on one frame until SetCard picks the tribe frame.
            mBase_mc.stop();
            mBase_mc.mouseEnabled = false;
        }

        private void AddRarityIcon()
        {
            mRarityIcon_mc = AsMovieClip(mAsset_mc, "rarity_mc");
            mRarityIcon_mc.mouseEnabled = false;
        }

        private void AddEvolutionStateIcon()
        {
            mEvolutionStateIcon_mc = new EvolutionStateIcon();
            // Unlike the other parts, this icon is added to the container itself rather than to
            // mAsset_mc, so the asset's -2 y shift does not move it.
            addChild(mEvolutionStateIcon_mc);
            mEvolutionStateIcon_mc.alpha = 0.81f;
            mEvolutionStateIcon_mc.x = 896f;
            mEvolutionStateIcon_mc.y = 348f;
        }

        private void AddCanEvolutionLabel()
        {
            mCanEvolutionLabel_mc = AsMovieClip(mAsset_mc, "evolveLabel_mc");
            mCanEvolutionLabel_mc.mouseEnabled = false;
        }

        private void AddCanCombatLabel()
        {
            mCanCombatLabel_mc = AsMovieClip(mAsset_mc, "combatLabel_mc");
            mCanCombatLabel_mc.mouseEnabled = false;
        }

        private void AddCardType(int cardType)
        {
            // On the first call the placeholder "type_mc" is replaced by an IconFactory icon at
            // the same x and y, and the placeholder is removed from its parent. It cannot be
            // looked up again after that, so later calls only jump the stored icon to the
            // card-type frame.
            if (mCardType_mc == null)
            {
                MovieClip sp = AsMovieClip(mAsset_mc, "type_mc");
                mCardType_mc = IconFactory.CardType(cardType);
                mCardType_mc.x = sp.x;
                mCardType_mc.y = sp.y;
                mCardType_mc.mouseEnabled = false;
                mAsset_mc.addChild(mCardType_mc);
                sp.parent.removeChild(sp);
            }
            else
            {
                mCardType_mc.gotoAndStop(cardType);
            }
        }

        private void AddTitle()
        {
            if (mTitle_mc != null) { return; }
            // The title is built hidden; only UpdateDisplay makes it visible, after the texts have
            // been filled.
            mTitle_mc = new MovieClip();
            mAsset_mc.addChild(mTitle_mc);
            mTitle_mc.visible = false;
            mTitle_mc.mouseEnabled = false;
            AddTitleName();
            AddTitleReferenceNo();
        }

        private void AddTitleName()
        {
            if (mName_txt != null) { return; }
            // The name field is as wide as the base clip, which SetCard may already have moved to
            // a tribe frame.
            mName_txt = new CharacterNameText(mBase_mc.width, 44);
            mName_txt.x = 110f;
            mName_txt.y = 39f;
            mTitle_mc.addChild(mName_txt);
        }

        private void AddTitleReferenceNo()
        {
            if (mNo_txt != null) { return; }
            mNo_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mNo_txt.Size = 38f;
            mNo_txt.x = 981f;
            mNo_txt.y = 50f;
            mTitle_mc.addChild(mNo_txt);
        }

        private void AddFlavorTextButton()
        {
            mFlavorText_btn = AsMovieClip(mAsset_mc, "flavorText_btn");
            mFlavorText_btn.mouseEnabled = true;
            // The lambda checks for null before calling, so the button can exist before any
            // handler is set.
            mFlavorTextButton = new UIButton(mFlavorText_btn, 
                                             (sender) =>
            {
                if (FlavorTextCallback != null)
                {
                    FlavorTextCallback();
                }
            });
        }

        /// <summary>
        /// Stacks the right-hand parts top to bottom in this order: rarity, evolution state, evolve
        /// label, combat label, flavor button. Each part has its own pair of spacing values.
        /// </summary>
        public void UpdateRightIconPosition()
        {
            LayoutUtils.LayoutVertical(new LayoutUtils.VerticalLayoutInfo(mRarityIcon_mc,
                                                                          0f,
                                                                          0f),
                                       new LayoutUtils.VerticalLayoutInfo(mEvolutionStateIcon_mc,
                                                                          5f,
                                                                          5f),
                                       new LayoutUtils.VerticalLayoutInfo(mCanEvolutionLabel_mc,
                                                                          1f,
                                                                          -4f),
                                       new LayoutUtils.VerticalLayoutInfo(mCanCombatLabel_mc,
                                                                          -4f,
                                                                          1f),
                                       new LayoutUtils.VerticalLayoutInfo(mFlavorText_btn,
                                                                          5f,
                                                                          5f));
        }
    }

    /// <summary>
    /// Wraps a single evolution-type icon that starts on the UNKNOWN frame. Update jumps it to the
    /// frame matching the enum's integer value.
    /// </summary>
    public class EvolutionStateIcon : AppDisplayObjectContainer
    {
        private MovieClip mIcon_mc;

        public EvolutionStateIcon()
        {
            mIcon_mc = IconFactory.CreateEvolutionTypeIcon(EvolutionType.UNKNOWN, 86f);
            mIcon_mc.mouseEnabled = false;
            AddAsset(mIcon_mc);
            mIcon_mc.x = mIcon_mc.width * 0.5f;
            mIcon_mc.y = mIcon_mc.height * 0.5f;
        }

        public void Update(EvolutionType type)
        {
            mIcon_mc.gotoAndStop((int)type);
        }
    }
}
