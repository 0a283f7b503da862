/*
 * Builds one evolution-screen card row and fills it from a card model. The row shows the card's
 * thumbnail, name, HP, ATK, two skill titles, a card-type icon and an evolution-type label. The
 * static constructor builds a throwaway instance once to measure the row size. The instance
 * constructor loads the asset and builds every child through AddChildren, and Update then fills
 * those children, so Update must not run before construction finishes or after Destroy. Taps on
 * the thumbnail go to the card callback, and taps on the container go to the base class's positive
 * selection.
 */
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class EvolutionCardStatusCell : AbstractCell
    {
        #region -CONST-
        /// <summary>
        /// Row size for list layout, taken from the "base" clip of a throwaway instance in the
        /// static constructor.
        /// </summary>
        public static readonly Rect CELL_RECT;
        #endregion

        #region -private member variables-
        private ImmutableCardModel mCard;
        private EvolutionType mEvolutionType;
        /// <summary>
        /// Receives this cell and the thumbnail's IsLongTouch flag whenever the thumbnail is
        /// tapped.
        /// </summary>
        private Action<EvolutionCardStatusCell,bool> mCardSelecteCallback;
        private Action<EvolutionCardStatusCell> mCellSelecteCallback;
        private CardThumbnail mThumb_mc;
        /// <summary>
        /// Holds the background and every label, so the tap button in the constructor covers all of
        /// them except the thumbnail, which sits directly on the asset.
        /// </summary>
        private DisplayObjectContainer mContainer_mc;
        private CharacterNameText mCardName_txt;
        private SkillTitleView mSkill_1_mc;
        private SkillTitleView mSkill_2_mc;
        private MovieClip mCardType_mc;
        private MovieClip mEvolutionTypeLabel_mc;
        private MovieClip mBase_mc;
        private BitmapText mHP_txt;
        private BitmapText mATK_txt; 
        #endregion
        public EvolutionCardStatusCell( MovieClip asset, Action<EvolutionCardStatusCell,bool> cardSelecteCallback, Action<ITableCell> cellSelectCallback = null )
            : base( cellSelectCallback )
        {
            mCardSelecteCallback = cardSelecteCallback;
            AddChildren ( asset );
            // The container is wired as a button only when the base class holds a positive
            // callback after its constructor has run.
            if( mPositiveCallback != null ) {
                new UIButton( this.mContainer_mc, (UIButton sender)=> {SelectPositive();});
            }
        }
        #region -static-
        static EvolutionCardStatusCell()
        {
            // A null asset makes AddChildren load the default library clip, so this measurement
            // needs no caller-supplied asset.
            var temp = new EvolutionCardStatusCell(null, null);
            CELL_RECT = new Rect(0, 0, temp.mBase_mc.width, temp.mBase_mc.height); 
            temp.Destroy();
        }
        #endregion

        #region -override method-
        #region -AbstractCell-
        override public void Destroy ()
        {
            // RemoveSkills sets both skill fields to null, so calling Update after Destroy would
            // fail on the skill views.
            RemoveSkills ();
            mThumb_mc.Destroy ();
            mCardName_txt.Destroy();
            mHP_txt.Destroy();
            mATK_txt.Destroy();
            base.Destroy ();
        }
        #endregion
        #endregion

        #region -public method-
        public void ReloadBeforeCard()
        {
            mThumb_mc.Reload();
        }
        /// <summary>
        /// Stores the evolution type and card, then pushes each card value into the child views
        /// built by AddChildren.
        /// </summary>
        public void Update ( EvolutionType evolutionType, ImmutableCardModel card )
        {
            // 進化前のステータスバー
            mEvolutionType = evolutionType;
            mCard = card;

            // 個別要素
            mSkill_1_mc.Update(mCard.Skill_Primary, 35, 40, 10);
            mSkill_2_mc.Update(mCard.Skill_Secondary, 35, 40, 10);
            mCardName_txt.Text = mCard.Name_JP;
            mThumb_mc.Update ( mCard, CardSort.RARITY );
            // The background frame is chosen by the numeric value of the card's tribe.
            mBase_mc.gotoAndStop ( (int)mCard.Tribe );
            mCardType_mc.gotoAndStop ( mCard.CardType );
            // Appending string.Empty turns the number into its text form.
            mHP_txt.Text = mCard.HP + string.Empty;
            mATK_txt.Text = mCard.ATK + string.Empty;
            // UNKNOWN hides the label; any other type shows it on the frame whose number is the
            // enum's integer value.
            mEvolutionTypeLabel_mc.visible = EvolutionType.UNKNOWN != mEvolutionType;
            if( mEvolutionTypeLabel_mc.visible ) {
                mEvolutionTypeLabel_mc.gotoAndStop( (int)mEvolutionType );
            }
        }
        #endregion

        #region -private method-
        /// <summary>
        /// The order matters: the container must be on the asset before children go into it. The
        /// base clip must be set before the name label is created, because that label's width comes
        /// from this.width.
        /// </summary>
        private void AddChildren ( MovieClip asset )
        {
            if ( asset == null ) {
                // Fallback used by the static constructor's measuring instance.
                asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "EvolutionCardStatusCell");
            }
            AddAsset ( asset );
            // first data
            mContainer_mc = new DisplayObjectContainer();
            mAsset_mc.addChild( mContainer_mc );
            // asset的なもの
            mBase_mc = AsMovieClip ( mAsset_mc, "base" );
            mBase_mc.stop();
            // mContainer_mc に入るやつら
            mContainer_mc.addChildAt( mBase_mc, 0 );
            AddHPText();
            AddATKText();
            AddCharacterName();
            AddSkills ();
            AddCardThumbnail ();
            AddCardType();
            AddEvolutionTypeLabel();
        }

        private void AddCharacterName()
        {
            // Width is read at this point, after the base clip has been attached.
            mCardName_txt = new CharacterNameText ( this.width );
            mContainer_mc.addChild( mCardName_txt );
            mCardName_txt.x = 120;
            mCardName_txt.y = 38;
        }

        private void AddCardType()
        {
            // Starts on a placeholder icon; Update switches it to the card's type with
            // gotoAndStop.
            mCardType_mc = IconFactory.CardType ( 0 );
            mCardType_mc.x = 744;
            mCardType_mc.y = 25;
            mContainer_mc.addChild( mCardType_mc);
        }

        /// <summary>
        /// Creates a right-aligned, vertically centred label, so toX marks its right edge and toY
        /// its vertical middle.
        /// </summary>
        private BitmapText AddNumberLabel ( int val, float toX, float toY )
        {
            var label = new BitmapText ( BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.MIDDLE );
            label.FontSize ( 44, 100 );
            label.Text = val.ToString ();
            label.x = toX;
            label.y = toY;
            mContainer_mc.addChild ( label );
            return label;
        }

        private void AddHPText()
        {
            mHP_txt = AddNumberLabel(0, 570, 150);
        }

        private void AddATKText()
        {
            mATK_txt = AddNumberLabel(0, 920, 150);
        }

        private void AddSkills ()
        {
            mSkill_1_mc = new SkillTitleView ( 34, true, true, 613); 
            mSkill_1_mc.x = 305;
            mSkill_1_mc.y = 200;
            mContainer_mc.addChild ( mSkill_1_mc );

            mSkill_2_mc = new SkillTitleView ( 34, true, true, 613);
            mSkill_2_mc.x = 305;
            mSkill_2_mc.y = 256;
            mContainer_mc.addChild ( mSkill_2_mc );
        }
        private void AddCardThumbnail ()
        {
            mThumb_mc = CardThumbnail.Create(
                ( CardThumbnail sender ) => {
                    // The callback is optional; with null nothing happens on tap.
                    if( mCardSelecteCallback != null ) {
                        mCardSelecteCallback(this,sender.IsLongTouch);
                    }
                }, true, false 
            );
            mAsset_mc.addChild ( mThumb_mc );
            mThumb_mc.x = 48;
            mThumb_mc.y = 112;
        }
        private void RemoveSkills()
        {
            // The null checks make a second call a no-op.
            if ( mSkill_1_mc != null ) {
                mSkill_1_mc.Destroy();
                mContainer_mc.removeChild( mSkill_1_mc );
                mSkill_1_mc = null;
            }
            if( mSkill_2_mc != null ) {
                mSkill_2_mc.Destroy();
                mContainer_mc.removeChild( mSkill_2_mc );
                mSkill_2_mc = null;
            }
        }
        private void AddEvolutionTypeLabel()
        {
            mEvolutionTypeLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "EvolveLabels");
            mContainer_mc.addChild(mEvolutionTypeLabel_mc);
            mEvolutionTypeLabel_mc.x = -9;
            mEvolutionTypeLabel_mc.y = -51;
            // Stopped at creation; Update picks its frame or hides it.
            mEvolutionTypeLabel_mc.stop();
        }
        #endregion

    }
}
