using System.Collections;
using UnityEngine;
using pumpkin.display;
using Sprite = pumpkin.display.Sprite;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// Event banner.
  /// </summary>
  public class EventBanner : AppDisplayObjectContainer
  {

    /// <summary>
    /// Banner sprite.
    /// </summary>
    public Sprite mBanner_mc;
    /// <summary>
    /// Coroutine.
    /// </summary>
    private IEnumerator mLoadRoutine;
    /// <summary>
    /// Activity indicator.
    /// </summary>
    private ActivityIndicator mIndicator_mc;
    /// <summary>
    /// Event Banner id.
    /// </summary>
    private string mBannerId;
    /// <summary>
    /// Width.
    /// </summary>
    private float mWidth;
    /// <summary>
    /// Height.
    /// </summary>
    private float mHeight;
    public EventBanner()
    {
      AddChildren();
    }

    /// <summary>
    /// Destroy this view.
    /// </summary>
    public override void Destroy()
    {
      // Clearing the drawing and stopping the load before unloading keeps a pending load from
      // drawing a released material.
      mBanner_mc.graphics.clear();
      RemoveIndicator();
      StopLoadBanner();
      if (mBannerId != null)
      {
        // mBannerId is set when a load starts, so the most recent requested banner is unloaded
        // even if it never finished.
        AssetBundleUtils.UnloadEventBannerMaterial(mBannerId);
      }
      base.Destroy();
    }
    /// <summary>
    /// Update.
    /// ->flowchart.
    /// </summary>
    public void Update(string bannerId, float width = 0, float height = 0)
    {
      mWidth = width;
      mHeight = height;
      // The spinner shows at once and is removed by DrawBanner when the load completes.
      AddIndicator();
      // A previous load is stopped first so a late result cannot overwrite the newer banner.
      StopLoadBanner();
      mLoadRoutine = LoadBanner(bannerId);
      UnityUtils.StartCoroutine(mLoadRoutine);
    }
    /// <summary>
    /// Load Banner.
    /// </summary>
    private IEnumerator LoadBanner(string bannerId)
    {
      mBanner_mc.graphics.clear();
      mBannerId = bannerId;
      var request = AssetBundleUtils.LoadEventBannerMaterial(bannerId);
      yield return request;
      var mat = request.GetMaterial();
      DrawBanner(mat);
    }
    /// <summary>
    /// Stop Load Banner.
    /// </summary>
    private void StopLoadBanner()
    {
      if (mLoadRoutine != null)
      {
        UnityUtils.StopCoroutine(mLoadRoutine);
        mLoadRoutine = null;
      }
    }
    /// <summary>
    /// Add child display objects.
    /// </summary>
    private void AddChildren()
    {
      AddAsset();
      AddBanner();
    }
    /// <summary>
    /// Add Banner.
    /// </summary>
    private void AddBanner()
    {
      mBanner_mc = new Sprite();
      mAsset_mc.addChild(mBanner_mc);
    }
    /// <summary>
    /// Draw Banner.
    /// </summary>
    private void DrawBanner(Material mat)
    {
      mBanner_mc.graphics.clear();

      if (mat != null)
      {
        UniSWFUtils.DrawMaterial(mat, mBanner_mc);
      }
      // A zero width or height means the texture's own size on that side. With width 600 and
      // height 0, a 640 by 200 texture is clipped to 600 by 200.
      if ((mWidth != 0 || mHeight != 0) && (mat != null || (mWidth != 0 && mHeight != 0)))
      {
        var w = (mWidth == 0) ? mat.mainTexture.width : mWidth;
        var h = (mHeight == 0) ? mat.mainTexture.height : mHeight;
        mBanner_mc.clipRect = new Rect(0, 0, w, h);
      }

      RemoveIndicator();
    }
    /// <summary>
    /// Add Activity Indicator.
    /// </summary>
    private void AddIndicator()
    {
      RemoveIndicator();
      mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
      mAsset_mc.addChild(mIndicator_mc);
      // The spinner sits at a fixed asset position, not at the banner center.
      mIndicator_mc.x = 470;
      mIndicator_mc.y = 90;
    }
    /// <summary>
    /// Remove Activity Indicator.
    /// </summary>
    private void RemoveIndicator()
    {
      if (mIndicator_mc != null)
      {
        mIndicator_mc.Destroy();
        // The field is cleared after removal, so a later call does nothing.
        mAsset_mc.removeChild(mIndicator_mc);
        mIndicator_mc = null;
      }
    }
  }

}
