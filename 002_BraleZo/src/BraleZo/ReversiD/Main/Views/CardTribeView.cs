/*
 * Shows a tribe by stopping its asset on the frame equal to the tribe's integer value. The
 * constructor stops the clip, so it does not play before Update.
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
    /// 種族表示
    /// </summary>
    public class CardTribeView : AppDisplayObjectContainer
    {
        public CardTribeView(MovieClip asset) : base(asset)
        {
            asset.stop();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// No check is made, so every tribe value needs a matching frame in the asset.
        /// </summary>
        public void Update(Tribe tribe)
        {
            ((MovieClip)mAsset_mc).gotoAndStop((int)tribe);
        }
    }
}
