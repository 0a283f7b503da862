using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using Sprite = pumpkin.display.Sprite;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// Evo tooltip displayed when EvolutionItemButton is rolled out.
  /// </summary>
  public class EvolutionItemTooltip : AppDisplayObjectContainer
  {
    /// <summary>
    /// Index of evo item.
    /// </summary>
    public int ItemIndex { get; set; }
    /// <summary>
    /// Evo item id.
    /// </summary>
    public string ItemId { get; private set; }
    /// <summary>
    /// true means mouseEnabled.
    /// </summary>
    public bool MouseEnabled
    {
      get { return mPlate_mc.mouseEnabled; }
      // Setting one value changes mouse input for both the plate and its children.
      set { mPlate_mc.mouseEnabled = mPlate_mc.mouseChildrenEnabled = value; }
    }
    /// <summary>
    /// Reverse coin enabled.
    /// </summary>
    public bool ReverseCoinEnabled
    {
      get { return (mReverseCoin_btn == null) ? false : mReverseCoin_btn.visible; }
      set { if (mReverseCoin_btn == null) return; mReverseCoin_btn.visible = value; }
    }

    /// <summary>
    /// Called when reverse coin button is selected (mouse down).
    /// </summary>
    private Action mReverseCoinCallback;
    /// <summary>
    /// Button to display Dialog of reverse processing.
    /// </summary>
    private UIShiftDownButton mReverseCoinButton;
    /// <summary>
    /// Y of mReverseCoinButton.
    /// </summary>
    private float mReverseCoinY;

    /// <summary>
    /// Auto hidden after 2 seconds.
    /// </summary>
    private bool mAutoHidden = true;
    /// <summary>
    /// Coroutine.
    /// </summary>
    private Routine2 mTask;
    /// <summary>
    /// Plate sprite.
    /// </summary>
    private Sprite mPlate_mc;
    /// <summary>
    /// Button to display Dialog of reverse processing.
    /// </summary>
    private MovieClip mReverseCoin_btn;

    public EvolutionItemTooltip(bool autoHidden = true)
    {
      mAutoHidden = autoHidden;
      AddChildren();
    }
    /// <summary>
    /// Destroy this view.
    /// </summary>
    public override void Destroy()
    {
      mPlate_mc.graphics.clear();
      if (mReverseCoinButton != null)
      {
        mReverseCoinButton.Destroy();
      }
      // Any pending load or auto-hide is stopped so its callback cannot run on a destroyed view.
      UnityUtils.StopCoroutine(mTask);
      base.Destroy();
    }
    /// <summary>
    /// Add reverse request button.
    /// </summary>
    public void SetReverseCoinButton(float toY, Action reverseCoinCallback)
    {
      mReverseCoinY = toY;
      mReverseCoinCallback = reverseCoinCallback;
      AddReverseCoinButton();
    }
    /// <summary>
    /// Update.
    /// ->flowchart.
    /// </summary>
    public void Update(string itemId, float centerX = 0, float centerY = 0)
    {
      // The earlier load and auto-hide are stopped so only this request's sequence can hide or
      // show the tooltip.
      UnityUtils.StopCoroutine(mTask);

      // Same evo item id as before , -> hide
      if (ItemId != null && ItemId == itemId)
      {
        itemId = null;
      }

      ItemId = itemId;
      if (ItemId == null)
      {
        // Hide
        alpha = 0;
        // Tweens are removed so a fade-in still running cannot bring the hidden tooltip back.
        RemoveTweens(this);
      }
      else
      {
        // Show
        x = centerX;
        y = centerY;
        alpha = 0;
        RemoveTweens(this);
        // Load and show, wait two seconds, then hide through Update(null) only when auto-hide is
        // on.
        mTask = Routine2.Serial(
          LoadEvoItem(),
          Routine2.Wait(2f),
          Routine2.Func(
            () =>
            {
              if (mAutoHidden)
              {
                Update(null);
              }
            }
          )
        );
        UnityUtils.StartCoroutine(mTask);
      }
    }
    /// <summary>
    /// Add child display objects.
    /// </summary>
    private void AddChildren()
    {
      AddAsset();
      AddPlate();
    }
    /// <summary>
    /// Add Plate.
    /// </summary>
    private void AddPlate()
    {
      mPlate_mc = new Sprite();
      mAsset_mc.addChild(mPlate_mc);
    }
    /// <summary>
    /// Load evo item.
    /// </summary>
    private IEnumerator LoadEvoItem()
    {
      mPlate_mc.graphics.clear();

      // The item may have been cleared after the load was queued; then the plate stays blank.
      if (ItemId == null)
      {
        yield break;
      }

      // AssetBundles evo item assets.
      var request = AssetBundleUtils.LoadEvItemMaterial(ItemId, true);
      yield return request;
      var mat = request.GetMaterial();
      ShowPlates(mat);
    }
    /// <summary>
    /// Show Plates.
    /// -> LoadEvoItem.
    /// </summary>
    /// <param name="evoItemMaterial">Evo item material.</param>
    private void ShowPlates(Material evoItemMaterial)
    {
      mPlate_mc.graphics.clear();

      if (ItemId == null)
      {
        return;
      }
      Material mat = evoItemMaterial;

      if (mat != null)
      {
        UniSWFUtils.DrawMaterial(mat, mPlate_mc);
        // The plate's origin is centered horizontally at its bottom edge, so x and y place the
        // tooltip above the given point.
        mPlate_mc.x = -mPlate_mc.width * 0.5f;
        mPlate_mc.y = -mPlate_mc.height;
      }

      FadeIn(this, 0.2f, 0);
      float h = -mPlate_mc.height;
      // The plate starts 40 units lower and eases up to its resting height.
      mPlate_mc.y = h + 40;
      MoveTo(mPlate_mc, mPlate_mc.x, h, 0.3f, 0, true, "easeOutExpo");

      if (mReverseCoin_btn != null)
      {
        // The coin button follows the same 40-unit rise as the plate.
        mReverseCoin_btn.y = mReverseCoinY - 40;
        MoveTo(mReverseCoin_btn, mReverseCoin_btn.x, mReverseCoinY, 0.3f, 0, true, "easeOutExpo");
      }
    }
    /// <summary>
    /// Add reverse request button.
    /// -> SetReverseCoinButton
    /// </summary>
    private void AddReverseCoinButton()
    {
      // A null callback creates no button, and ReverseCoinEnabled then stays false.
      if (mReverseCoinCallback != null)
      {
        mReverseCoin_btn = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "ChangeReverseCoinButton");
        mAsset_mc.addChild(mReverseCoin_btn);
        mReverseCoin_btn.y = mReverseCoinY;

        mReverseCoinButton = new UIShiftDownButton(mReverseCoin_btn, (sender) => {
          if (mReverseCoinCallback != null)
          {
            mReverseCoinCallback();
          }
        });
        // The button starts hidden; callers show it through ReverseCoinEnabled.
        ReverseCoinEnabled = false;
      }
    }
  }
}
