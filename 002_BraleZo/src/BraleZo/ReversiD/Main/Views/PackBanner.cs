/*
 * Shows a pack banner loaded from an asset bundle, with a loading indicator while the load runs.
 * Update cancels any running load, shows the indicator and starts a coroutine. The coroutine waits
 * for the bundle material, draws it into the banner sprite and removes the indicator. Destroy
 * stops the load and unloads the material of the last bundle name used.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using Sprite = pumpkin.display.Sprite;
using pumpkin.geom;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views
{
    public class PackBanner : AppDisplayObjectContainer
    {
        private const float SIZE_W = 1015f;
        private const float SIZE_H = 245f;

        /// <summary>
        /// The running load coroutine is kept so that a new Update or Destroy can stop it before a
        /// second load draws over the same sprite.
        /// </summary>
        private IEnumerator             mLoadRoutine    = null;
        //
        private ActivityIndicator		mIndicator_mc   = null;
        private Sprite                  mBanner_mc      = null;
        /// <summary>
        /// Set when a load starts and read in Destroy to unload that bundle's banner material.
        /// </summary>
        private string                  mBundleName     = null;
        
        public PackBanner()
        {
            AddChildren();
        }
        
        public override void Destroy()
        {
            mBanner_mc.graphics.clear();
            RemoveIndicator();
            StopLoadBanner();
            //
            if (mBundleName != null)
            {
                AssetBundleUtils.UnloadPackBannerMaterial(mBundleName);
            }
            //
            base.Destroy();
        }
        
        /// <summary>
        /// Calling Update again while a load is running stops the old coroutine, so only the latest
        /// bundle is drawn.
        /// </summary>
        public void Update(string bundleName)
        {
            AddIndicator();
            //
            StopLoadBanner();
            mLoadRoutine = LoadBanner(bundleName);
            UnityUtils.StartCoroutine(mLoadRoutine);
        }

        #region "処理-バナー読込"
        /// <summary>
        /// Clears the old drawing at once, so nothing stale shows while the new material loads. A
        /// null material leaves the banner empty, but the indicator is still removed.
        /// </summary>
        private IEnumerator LoadBanner(string bannerName)
        {
			mBanner_mc.graphics.clear();
            mBundleName = bannerName;
			//
            LoadMaterialOperation request = AssetBundleUtils.LoadPackBannerMaterial(mBundleName);
            yield return request;
            Material mat = request.GetMaterial();
            DrawBanner(mat);
        }

        private void StopLoadBanner()
        {
            if (mLoadRoutine != null)
            {
                UnityUtils.StopCoroutine(mLoadRoutine);
                mLoadRoutine = null;
            }
        }
        #endregion
        #region "構築-破棄"
        private void AddChildren()
        {
            AddAsset(null);
            //
            BackgroundView bg = new BackgroundView(BackgroundStyle.BLACK, 0.1f, true);
            bg.width = 1015;
            bg.height = 255;
            mAsset_mc.addChild(bg);
            //
            AddBanner();
        }

        private void AddBanner()
        {
            mBanner_mc = new Sprite();
            mAsset_mc.addChild(mBanner_mc);
        }
        private void DrawBanner(Material mat)
        {
            mBanner_mc.graphics.clear();
			//
            if (mat != null)
            {
                UniSWFUtils.DrawMaterial(mat, mBanner_mc);
            }
			//
			RemoveIndicator();
        }

		private void AddIndicator()
		{
			RemoveIndicator();
			//
			mIndicator_mc   = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
			mAsset_mc.addChild(mIndicator_mc);
			// The indicator sits at the banner's center: half of 1015 by 245.
			mIndicator_mc.x = 507.5f;
			mIndicator_mc.y = 122.5f;
		}

		private void RemoveIndicator()
		{
			if (mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
				mAsset_mc.removeChild(mIndicator_mc);
				mIndicator_mc = null;
			}
		}
        #endregion
    }
}
