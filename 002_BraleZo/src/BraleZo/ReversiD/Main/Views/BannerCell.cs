/*
 * Plain banner cell with only the base clip, the banner image and a button. It has no message or
 * rest-time text, so SetMessageText and SetRestTimeText return without doing anything.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class BannerCell : BannerBasicCell
    {
        public BannerCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
            AddChildren();
            InitButton();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void AddChildren()
        {
            base.AddChildren();

            AddBanner();
        }
    }
}
