/*
 * Header strip of a card cell. The base and tribe icon show the frame equal to the tribe's integer
 * value. The card name and card-type icon appear only when a card is given. AddChildren builds
 * every child once at the position of a named layout clip in the asset. The Destroy helpers remove
 * each child and null its field, and the null checks make a second call do nothing.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class CardTribeCellHeader : AppDisplayObjectContainer
    {
        private MovieClip mBase_mc;
        private MovieClip mTribe_mc;
        private CharacterNameText mCardName_txt;
        private MovieClip mCardType_mc;

        public CardTribeCellHeader(MovieClip asset) : base(asset)
        {
            AddChildren();
        }

        public override void Destroy()
        {
            DestroyTribe();
            DestroyCharacterName();
            DestroyCardType();
            mBase_mc = null;
            base.Destroy();
        }

        public void Update(Tribe tribe, ImmutableCardModel card)
        {
            // The base clip and the tribe icon share the same frame, so their frame orders must
            // match the tribe values.
            var frame = (int)tribe;
            mBase_mc.gotoAndStop(frame);
            mTribe_mc.gotoAndStop(frame);

            // A null card hides the name and type but still applies the tribe.
            if(card == null)
            {
                mCardName_txt.visible = false;
                mCardType_mc.visible = false;
            }
            else
            {
                mCardName_txt.visible = true;
                mCardName_txt.Text = card.Name_JP;
                mCardType_mc.visible = true;
                // The frame is the card's CardType value, the same number CardTypeView uses.
                mCardType_mc.gotoAndStop(card.CardType);
            }
        }

        private void AddChildren()
        {
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            AddTribe();
            AddCharacterName();
            AddCardType();
        }

        private void AddTribe()
        {
            // Created with Tribe.GOD at size 46 as a starting image. Update changes its frame
            // afterwards.
            mTribe_mc = IconFactory.Tribe(Tribe.GOD, 46f);
            mAsset_mc.addChild(mTribe_mc);
            var layout = AsMovieClip(mAsset_mc, "tribe_layout");
            mTribe_mc.x = layout.x;
            mTribe_mc.y = layout.y;
        }

        private void DestroyTribe()
        {
            if(mTribe_mc == null)
            {
                return;
            }
            // The tribe icon is only removed from the asset, not destroyed.
            mAsset_mc.removeChild(mTribe_mc);
            mTribe_mc = null;
        }

        private void AddCharacterName()
        {
            // Uses the header's width at construction time and a size of 36.
            mCardName_txt = new CharacterNameText(width, 36);
            mAsset_mc.addChild(mCardName_txt);
            var layout = AsMovieClip(mAsset_mc, "charaname_layout");
            mCardName_txt.x = layout.x;
            mCardName_txt.y = layout.y;
        }

        private void DestroyCharacterName()
        {
            if(mCardName_txt == null)
            {
                return;
            }
            mCardName_txt.Destroy();
            mAsset_mc.removeChild(mCardName_txt);
            mCardName_txt = null;
        }

        private void AddCardType()
        {
            // Starts on type 0 and is scaled to 75% before being placed on cardtype_layout.
            mCardType_mc = IconFactory.CardType(0);
            mAsset_mc.addChild(mCardType_mc);
            Scale(mCardType_mc, 0.75f);
            var layout = AsMovieClip(mAsset_mc, "cardtype_layout");
            mCardType_mc.x = layout.x;
            mCardType_mc.y = layout.y;
        }

        private void DestroyCardType()
        {
            if(mCardType_mc == null)
            {
                return;
            }
            mAsset_mc.removeChild(mCardType_mc);
            mCardType_mc = null;
        }
    }
}
