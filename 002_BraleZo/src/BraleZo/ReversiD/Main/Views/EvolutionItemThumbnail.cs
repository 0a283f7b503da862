/*
 * Shows an evolution item: a base clip framed by rarity, an image sprite filled asynchronously
 * from an asset-bundle material, and optional rarity stars. Update stores EvoItem, hides the base
 * if asked, starts the texture load and sets the rarity. Destroy nulls EvoItem and clears the
 * sprite, so a load still in flight draws nothing.
 */
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views
{
    public class EvolutionItemThumbnail : Thumbnail
    {
        public const float SIZE = 170;
        public const float TEX_SIZE = 256;
        /// <summary>
        /// When false no star view is created, and UpdateRarity only sets the base frame.
        /// </summary>
        private bool mEnabledRarity;

        public EvolutionItemThumbnail(bool enabledRarity = true)
        {
            this.mEnabledRarity = enabledRarity;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // Clearing EvoItem before SetTexture() leaves any running load with nothing to match.
            this.EvoItem = null;
            SetTexture();
            base.Destroy();
        }

        public void Update(ImmutableEvolutionItemModel evoItem, bool forceHiddenBase = false)
        {
            this.EvoItem = evoItem;
            this.mBase_mc.visible = !forceHiddenBase;
            // evoItem must be non-null; its Id and Rarity are read directly.
            SetTexture(this.EvoItem.Id);
            UpdateRarity(this.EvoItem.Rarity);
        }

        public ImmutableEvolutionItemModel EvoItem { get; private set; }

        private MovieClip mBase_mc;
        private pumpkin.display.Sprite mImage_mc;
        private RarityStarView mRarity_mc;

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "EvolutionItemThumbnail"));
            this.mBase_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "base_mc");
            AddImage();
            AddRarity();
        }

        private void AddImage()
        {
            this.mImage_mc = new pumpkin.display.Sprite();
            this.mImage_mc.x = -43f;
            this.mImage_mc.y = -73.1f;
            this.mAsset_mc.addChild(this.mImage_mc);
        }
        
        private void AddRarity()
        {
            if (!this.mEnabledRarity)
            {
                return;
            }

            this.mRarity_mc = new RarityStarView(RarityStarStyle.EMBOSS);
            this.mAsset_mc.addChild(this.mRarity_mc);
            // Stars sit 40 above the bottom of the base clip.
            this.mRarity_mc.y = this.mBase_mc.height - 40;
        }

        private void SetTexture(string itemId = null)
        {
            // Clears the old drawing at once, so a previous item's image never shows while the new
            // one loads; a null id just leaves it empty.
            this.mImage_mc.graphics.clear();
            if (itemId == null)
            {
                return;
            }

            UnityUtils.StartCoroutine(LoadEvolutionItemTexture(itemId));
        }

        private System.Collections.IEnumerator LoadEvolutionItemTexture(string itemId)
        {
            var request = AssetBundleUtils.LoadEvItemMaterial(itemId, false);
            yield return request;
            Material evItemMat = request.GetMaterial();
            // Draws only if this thumbnail still shows the same item, so a slow load that lands
            // after a later Update or after Destroy is dropped.
            if (this.EvoItem == null || this.EvoItem.Id != itemId)
            {
                yield break;
            }
            UniSWFUtils.DrawMaterial(evItemMat, this.mImage_mc);
        }

        private void UpdateRarity(int rarity)
        {
            // The base clip's frame number is the rarity.
            this.mBase_mc.gotoAndStop(rarity);

            if (!this.mEnabledRarity)
            {
                return;
            }
            this.mRarity_mc.Update(rarity);
            // Centres the stars over the base. Example: base 170 wide and stars 60 wide gives x
            // 55.
            this.mRarity_mc.x = (this.mBase_mc.width - this.mRarity_mc.width)*0.5f;
        }
    }
}
