/*
 * Displays a deck for choosing a leader card. It has no empty-deck action, and under the plate it
 * shows an instruction text taken from the "DeckChangeLeaderView" asset. It uses the edit view's
 * taller layout height, and after each base Update it centres the text horizontally on the
 * 966-unit plate.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckViewLeader : DeckView
    {
        private MovieClip mText_mc;

        public DeckViewLeader(
            Action<DeckView, ImmutableCardModel, /* bool isLongTouch */bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback)
            : base(
                selectCardCallback,
                selectDeckCardSortCallback,
                null)
        {
            mPSDDeckHeight = DeckViewEdit.PSD_HEIGHT;
            AddFooter();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void Update(ICardDeck deck)
        {
            base.Update(deck);
            // For example, a text 400 units wide is placed at x = 283.
            mText_mc.x = (PSD_PLATE_WIDTH - mText_mc.width) * 0.5f;
        }

        private void AddFooter()
        {
            var footer = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckChangeLeaderView");
            mText_mc = footer.AsMovieClip("text_mc");
            // Sits 30 units below the bottom of the plate.
            mText_mc.y = PSD_PLATE_HEIGHT + 30f;
            mAsset_mc.addChild(mText_mc);
        }
    }
}
