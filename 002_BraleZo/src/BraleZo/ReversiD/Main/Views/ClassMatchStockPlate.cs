/*
 * Fills a plate clip with star-piece thumbnails, one for each unit of stock. Each thumbnail goes
 * inside a child clip of the plate named Star1, Star2 and so on. The icons are tracked in a list
 * so that Destroy can remove them before clearing the container.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Utils;
using pumpkin.events;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassMatchStockPlate : AppDisplayObjectContainer
    {
        int mStockAmount;
        MovieClip Plate_mc;

        List<DisplayObject> mIcons;

        public ClassMatchStockPlate(MovieClip asset, int stockAmount) : base(asset)
        {
            Plate_mc = asset;

            mStockAmount = stockAmount;

            mIcons = new List<DisplayObject>();
            AddChildren();

            Layout();
        }

        public override void Destroy()
        {
            // 中身を空に
            if (mIcons != null)
            {
                for (int i = 0, mi = mIcons.Count; i < mi; i++)
                {
                    removeChild(mIcons[i]);
                }
                // Setting the list to null makes a second Destroy skip this loop.
                mIcons = null;
            }

            removeAllChildren();

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            // A stock of 0 adds no icons.
            for (int i = 0; i < mStockAmount; i++)
            {
                var star_mc = GetMovieClip(i);
                AddIcon(star_mc);
            }
        }


        /// <summary>
        /// アイコンの追加
        /// </summary>
        /// <param name="star_mc"></param>
        private void AddIcon(MovieClip star_mc)
        {
            var thumbnail = new StarPieceThumbnail(false);
            // Each thumbnail is sized to 78x83 whatever its source size.
            thumbnail.width = 78f;
            thumbnail.height = 83f;

            star_mc.addChild(thumbnail);
            mIcons.Add(thumbnail);
        }

        /// <summary>
        /// アイコンのMovieClipの取得
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private MovieClip GetMovieClip(int i)
        {
            // The slot names start at 1, so i = 0 looks up "Star1". A stock of 3 needs Star1 to
            // Star3 in the plate.
            var iconName = string.Format("Star{0}", i + 1);

            return AsMovieClip(Plate_mc, iconName);
        }
    }
}
