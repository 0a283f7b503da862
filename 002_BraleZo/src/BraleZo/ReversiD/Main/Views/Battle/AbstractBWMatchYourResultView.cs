/*
 * Abstract result view for one team in a BW match. AddChildren builds a header from the asset's
 * "header" clip and sets the "detail" base clip to the team's frame. The constructor does not call
 * AddChildren, so a subclass must call it. Destroy tears down the header before the base class.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    public abstract class AbstractBWMatchYourResultView : AppDisplayObjectContainer
    {
        protected MovieClip mDetail_mc = null;
        
        private BWMatchYourResultViewHeader mHeader_mc = null;
        
        public AbstractBWMatchYourResultView(MovieClip asset_mc, BWMatchTeam team, string teamName)
            : base(asset_mc)
        {
        }

        public override void Destroy()
        {
            RemoveHeader();
            base.Destroy();
        }

        protected virtual void AddChildren(BWMatchTeam team, string teamName)
        {
            AddHeader(team, teamName);
            mDetail_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "detail");
            // The team's integer value is used directly as the frame number of the detail's "base"
            // clip.
            AppDisplayObjectContainer.AsMovieClip(mDetail_mc, "base").gotoAndStop((int)team);
        }

        private void AddHeader(BWMatchTeam team, string teamName)
        {
            MovieClip header_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "header");
            mHeader_mc = new BWMatchYourResultViewHeader(header_mc, team, teamName);
            // Inserted at index 0, so the header is drawn beneath the asset's other children.
            mAsset_mc.addChildAt(mHeader_mc, 0);
        }

        private void RemoveHeader()
        {
            // The null check lets Destroy run even when AddChildren never created a header.
            if (mHeader_mc != null)
            {
                mHeader_mc.Destroy();
                mAsset_mc.removeChild(mHeader_mc);
                mHeader_mc = null;
            }
        }
    }
}
