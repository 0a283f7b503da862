/*
 * Shows a character card image inside one child sprite, loading the card's material from an asset
 * bundle and then positioning and animating the whole container. Show is a coroutine that picks
 * the 1024 "Main" or the 512 variant and records the card id and asset type, and Destroy uses that
 * same pair to unload the material. ResizeToScreenSize reads the size chosen by Show, so it should
 * run after Show. Hide, ZoomOut and ZoomIn tween the container's scale and alpha together and
 * return the fade tween.
 */
using System.Collections;
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.tweener;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views
{
    public class CharacterView : AppDisplayObjectContainer
    {
        public const int PSD_SIZE = 660;

        private string mAssetType;
        private int mSize;
        private string mCardId;

        private Sprite mCharacter_mc;

        public CharacterView()
        {
            AddChildren();
        }
        
        public override void Destroy()
        {
            RemoveCharacter();
            // Unloads using the card id and asset type recorded by the most recent Show, so the
            // pair unloaded matches the one loaded.
            AssetBundleUtils.UnloadCharaMaterial(mCardId, mAssetType);
            base.Destroy();
        }

        public IEnumerator Show(string cardId, bool largeSize = false)
        {
            mCardId = cardId;

            // Clears the previous drawing so the old character does not stay on screen while the
            // new material loads.
            mCharacter_mc.graphics.clear();
            
            UnityEngine.Resources.UnloadUnusedAssets();
            
            // Tablets always get the 1024 variant, whatever largeSize says.
            if (largeSize || UnityUtils.IsTablet)
            {
                mAssetType = "Main";
                mSize = 1024;
            }
            else
            {
                mAssetType = "512";
                mSize = 512;
            }

            var request = AssetBundleUtils.LoadCharaMaterial(mCardId, mAssetType);
            
            // Waits for the bundle request to finish, so callers must run Show as a coroutine for
            // the drawing to happen.
            yield return request;
            
            var charaMat = request.GetMaterial();
            
            UniSWFUtils.DrawMaterial(charaMat, mCharacter_mc);
        }

        public void ResizeToScreenSize(float toScale = 1)
        {
            if (toScale == 1)
            {
                // A scale of exactly 1 means "fit to stage width": with STAGE_W 1024 and mSize 512
                // this gives 2 * 0.9 = 1.8. An explicit scale of 1 therefore cannot be requested.
                toScale = LayoutUtils.STAGE_W / mSize * 0.9f;
            }
            Scale(mCharacter_mc, toScale);
            // Shifts the sprite by half its scaled size so its center sits on the container
            // origin, e.g. 512 * 1.8 * 0.5 = 460.8.
            mCharacter_mc.x = -mSize * toScale * 0.5f;
            mCharacter_mc.y = -mSize * toScale * 0.5f;

            // Centers the container horizontally and places it a little below the vertical middle,
            // at 55% of the stage height.
            this.x = LayoutUtils.STAGE_W * 0.5f;
            this.y = LayoutUtils.STAGE_H * 0.55f;
        }

        public TweenerObj Hide(float toScale = 0.5f, float time = 0.5f, float delay = 0)
        {
            // Scale and fade run in parallel with the same timing; only the fade tween is returned
            // for callers to track.
            ScaleTo(this, toScale, time, delay, false, "easeInOutExpo");
            return FadeOut(this, time, delay, false, "easeInOutExpo");
        }

        public TweenerObj ZoomOut(float time = 0.2f, float delay = 0)
        {
            // Starts at four times size and shrinks to 1 while fading in.
            Scale(this, 4.0f);
            ScaleTo(this, 1.0f, time, delay, false, "easeOutExpo");
            return FadeIn(this, time, delay, false, "easeOutExpo");
        }

        public TweenerObj ZoomIn(float time = 0.3f, float delay = 0)
        {
            // Starts at a tenth of its size and grows to 1; the fade finishes at 70% of the scale
            // time.
            Scale(this, 0.1f);
            ScaleTo(this, 1.0f, time, delay, false, "easeInOutExpo");
            return FadeIn(this, time * 0.7f, delay, false, "easeInExpo");
        }

        // *************************************************
        #region Private Methods

        protected void AddChildren()
        {
            mCharacter_mc = new Sprite();
            addChild(mCharacter_mc);
        }

        protected void RemoveCharacter()
        {
            // Nulls the field after removal, so a second call does nothing.
            if (mCharacter_mc != null)
            {
                mCharacter_mc.graphics.clear();
                removeChild(mCharacter_mc);
                mCharacter_mc = null;
            }
        }

        #endregion
    }
}
