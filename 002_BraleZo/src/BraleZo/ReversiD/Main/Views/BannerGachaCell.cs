/*
 * Banner cell for a gacha, built on the second frame of the base clip with a fixed message colour.
 * Update fills the message from the gacha name and its end time, and fills the rest-time line. It
 * keeps the base ExistMultiMessages of false, so the message never rotates.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class BannerGachaCell : BannerBasicCell
    {
        public BannerGachaCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
            AddChildren();
            InitButton();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void Update(ImmutableBannerModel newBanner)
        {
            // The base call stores the banner and clears the previous image before the text is
            // filled.
            base.Update(newBanner);

            SetRestTimeText(Banner.ToTime);
            var gachatitle = Banner.GachaName;
            var gachaMessage = DateTimeUtils.CreateDurationText(Banner.ToTime, gachatitle);
            SetMessageText(gachaMessage);
        }

        protected override void AddChildren()
        {
            base.AddChildren();
            mBase_mc.gotoAndStop(2);

            AddBanner();
            AddMessageText(ColorUtils.HexToColor(0xF0CC81));
            AddRestTimeText();
        }
    }
}
