/*
 * Shows a card's power-up preview as a cell: a header for the card and its tribe above a body that
 * receives the gold cost, the EXP gain, the post-power-up level and EXP figures, the skill-rate
 * chances and the HP and ATK bonuses. The cell only wires these two parts onto the
 * PowerUpCellWithName clip and forwards data and thumbnail requests to them. The body's base frame
 * follows the card's tribe.
 */
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Controllers;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using EVT = pumpkin.events.Event;
using System;
using UnityEngine;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
    public class PowerUpStatusCell : AbstractCell
    {
        private CardTribeCellHeader     mHeader_mc;
        private PowerUpStatusCellBody   mStatusBody_mc;
        private MovieClip               mBody_mc;
        private Action<ITableCell, bool>  mCardCallback;

        /// <summary>
        /// mCardCallback must be set before AddChildren, because the body captures it when it is
        /// created.
        /// </summary>
        public PowerUpStatusCell(Action<ITableCell, bool> cardCallback)
        {
            mCardCallback = cardCallback;
            AddChildren();
        }

        /// <summary>
        /// The header and body are destroyed and the callback is dropped before base cleanup;
        /// mBody_mc itself is not destroyed here.
        /// </summary>
        public override void Destroy ()
        {
            mHeader_mc.Destroy();
            mHeader_mc = null;
            mStatusBody_mc.Destroy();
            mCardCallback = null;
            base.Destroy ();
        }

        public void Update(ImmutableCardModel card, long needGold, long obtainEXP, float expProgressAfter, int levelAfter, long nextLevelEXPAfter, double skillLevelUpRate, double comboSkillLevelUpRate, int hpPlus, int atkPlus) 
        {
            mHeader_mc.Update(card.Tribe, card);
            UpdateBody(card, needGold, obtainEXP, expProgressAfter, levelAfter, nextLevelEXPAfter, skillLevelUpRate,comboSkillLevelUpRate, hpPlus, atkPlus);
        }

        public void ReloadThumb()
        {
            mStatusBody_mc.ReloadThumb();
        }

        public void SetVisibleThumb(bool state)
        {
            mStatusBody_mc.SetVisibleThumb(state);
        }

        private void AddChildren()
        {
            var powerMovieClip = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "PowerUpCellWithName");
            // All nested timelines are stopped so they hold the frames code picks later.
            powerMovieClip.stopAll();
            AddAsset(powerMovieClip);

            mHeader_mc = new CardTribeCellHeader(AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "name_mc"));
            // Inserted at index 0 so the header draws beneath every other child of the asset.
            mAsset_mc.addChildAt(mHeader_mc, 0);

            AddBody();
        }

        private void AddBody()
        {
            mBody_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "body_mc");
            mStatusBody_mc = new PowerUpStatusCellBody(mBody_mc, mCardCallback);
            mAsset_mc.addChild(mStatusBody_mc);
        }

        private void UpdateBody(ImmutableCardModel card, long needGold, long obtainEXP, float expProgressAfter, int levelAfter, long nextLevelEXPAfter, double skillLevelUpRate, double comboSkillLevelUpRate, int hpPlus, int atkPlus)
        {
            SetBodyColor(card.Tribe);
            mStatusBody_mc.Update(card, needGold, obtainEXP, expProgressAfter, levelAfter, nextLevelEXPAfter, skillLevelUpRate, comboSkillLevelUpRate, hpPlus, atkPlus);
        }

        private void SetBodyColor(Tribe tribe)
        {
            var baseMovieClip = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "base_mc");
            // The base_mc frame number is the Tribe enum value cast to int, so the enum order must
            // match the frames in the clip.
            baseMovieClip.gotoAndStop((int)tribe);
        }
    }
}
