/*
 * Builds one EvolutionAnimationViewItem per required item under a shared container. On start it
 * places them evenly around a circle below the stage middle and launches each one. It reports
 * completion once, when the item with the highest index finishes.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class EvolutionAnimationViewItems : AppDisplayObjectContainer
    {
        private List<BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItem> mAnimationItems;
        public EvolutionAnimationViewItems(List<BraleZo.ReversiD.Main.Models.ImmutableEvolutionNeedItemModel> needItems)
        {
            AddChildren(needItems);
        }

        public override void Destroy()
        {
            mAnimationItems.ForEach((BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItem item_mc)=>{
                item_mc.Destroy();
            });
            base.Destroy();
        }

        public void StartAnimation(System.Action<EvolutionAnimationViewItems> completeCallback)
        {
            var center              = new Vector2(LayoutUtils.STAGE_W * 0.5f, LayoutUtils.STAGE_H * 0.55f);
            // Example with 4 items: 90° apart, giving angles -135, -45, 45 and 135.
            var anglePerThumbnail   = 360f / mAnimationItems.Count;
            var index               = 0;
            // Radius is 53% of the center's y, tightened to 46% when there are exactly three
            // items.
            var radius              = center.y * 0.53f;

            if((mAnimationItems.Count == 3)) {
                radius              = center.y * 0.46f;
            }
            var scale               = 1.8f;

            mAnimationItems.ForEach((BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItem item_mc)=>{
                var angle = anglePerThumbnail * index + -135;
                // index++ passes the current value and then advances the shared counter, so items
                // receive 0, 1, 2… in list order.
                item_mc.StartAnimation(index++, angle, radius, center, scale, (int itemIndex)=>{
                    // Only the last index triggers the callback; earlier items finishing do
                    // nothing.
                    if((itemIndex == (mAnimationItems.Count - 1)))
                    {
                        completeCallback(this);
                    }
                });
            });
        }

        private void AddChildren(List<BraleZo.ReversiD.Main.Models.ImmutableEvolutionNeedItemModel> needItems)
        {

            mAsset_mc = new AppDisplayObjectContainer();
            addChild(mAsset_mc);

            mAnimationItems = new List<EvolutionAnimationViewItem>();
            foreach (var needItem in needItems) {
                var item_mc = new BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItem(needItem);
                mAsset_mc.addChild(item_mc);
                mAnimationItems.Add(item_mc);
            }
        }
    }
}
