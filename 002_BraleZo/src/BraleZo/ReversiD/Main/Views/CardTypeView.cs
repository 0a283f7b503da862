/*
 * Shows a card type by stopping its asset on the frame number passed to Update. The constructor
 * stops the clip, so it does not play before Update.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// TYPE表示　ルミナ、イルミナ
    /// </summary>
    public class CardTypeView : AppDisplayObjectContainer
    {
        public CardTypeView(MovieClip asset) : base(asset)
        {
            asset.stop();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// The frame number is used as given, so callers must pass a frame that the asset has.
        /// </summary>
        public void Update(int type)
        {
            ((MovieClip)mAsset_mc).gotoAndStop(type);
        }
    }
}
