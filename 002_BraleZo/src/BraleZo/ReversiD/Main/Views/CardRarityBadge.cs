/*
 * Rarity badge whose asset frame is the rarity's integer value. After each change it starts a
 * blink on the frame's base_mc when that clip has more than one frame.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// レアリティ表示 Common～Legend　カード編集にて使用
    /// </summary>
    public class CardRarityBadge : BlinkView
    {
        private RarityType mRarity;
        private MovieClip mBase_mc;

        public CardRarityBadge(MovieClip asset) : base(asset)
        {
            asset.stop();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(RarityType rarityType)
        {
            // The same rarity returns early, so the frame and blink are not restarted.
            if (mRarity == rarityType)
            {
                return;
            }
            mRarity = rarityType;
            ((MovieClip)mAsset_mc).gotoAndStop((int)mRarity);

            // Looked up after the frame jump, so it refers to the base_mc shown on the new frame.
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            if (mBase_mc.totalFrames > 1)
            {
                BlinkFrame(mBase_mc);
            }
        }
    }
}
