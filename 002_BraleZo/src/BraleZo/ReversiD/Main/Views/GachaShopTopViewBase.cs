using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using pumpkin.text;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Views
{
  /// <summary>
  /// Gacha shop top view base class.
  /// </summary>
  public class GachaShopTopViewBase : AppDisplayObjectContainer
  {
    /// <summary>
    /// Read only in AddChildren. A subclass must set it before calling AddChildren, or the
    /// maintenance view never shows.
    /// </summary>
    protected ImmutableStatusModel mStatus;
    /// <summary>
    /// Model of purchase sale list.
    /// </summary>
    protected ImmutablePurchaseSaleListModel mSaleList;
    /// <summary>
    /// Model of VC item list.
    /// </summary>
    protected ImmutableVCItemListModel mVCItemList;
    /// <summary>
    /// Layout of content rect.
    /// </summary>
    protected Rect mResizedRect;
    /// <summary>
    /// Scale of content resize.
    /// </summary>
    protected float mResizedScale;
    /// <summary>
    /// Header view.
    /// </summary>
    protected StarPieceHeaderView mHeader_mc;
    /// <summary>
    /// Content view.
    /// -> sprite resizable.
    /// </summary>
    protected MovieClip mScrollItem_mc;
    /// <summary>
    /// Scroll view.
    /// </summary>
    protected ScrollView mScrollView_mc;
    /// <summary>
    /// Maintenance view.
    /// </summary>
    protected MaintenanceView mMaintenanceView_mc;
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="saleList">Model of purchase sale list.</param>
    /// <param name="vcItemList">Model of VC item list.</param>
    public GachaShopTopViewBase(ImmutablePurchaseSaleListModel saleList, ImmutableVCItemListModel vcItemList)
    {
      mSaleList = saleList;
      mVCItemList = vcItemList;
    }
    /// <summary>
    /// Destroy this view.
    /// </summary>
    public override void Destroy()
    {
      RemoveScrollView();
      RemoveMaintenanceView();
      RemoveHeader();
      base.Destroy();
    }
    /// <summary>
    /// Set Callback of header button.
    /// </summary>
    /// <param name="purchaseCallback">Callback called when Star piece sell button is passed.</param>
    /// <param name="maxBoxSlotCallback">Callback called when add box slot button is passed.</param>
    public void SetHeaderButtonCallbacks(Action purchaseCallback, Action maxBoxSlotCallback)
    {
      if (mHeader_mc != null)
      {
        mHeader_mc.SetButtonCallbacks(purchaseCallback, maxBoxSlotCallback);
      }
    }

    /// <summary>
    /// Update star piece sale enabled.
    /// </summary>
    public void UpdateStarPieceSaleEnabled()
    {
      // Before AddChildren no header exists, and the call has no effect.
      if (mHeader_mc == null || mSaleList == null)
      {
        return;
      }
      bool enabled = mSaleList.ExistPurchasableVCNow();
      mHeader_mc.SetStarPieceSaleEnabled(enabled);
    }
    /// <summary>
    /// Resize on this view.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();

      // Header
      LayoutUtils.FitToStageWidth(mHeader_mc);
      // The header sits below the profile header and the navigation bar.
      mHeader_mc.y = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H;
      // BaseHeight is used here, not the drawn height, so the content top ignores any header
      // overflow.
      float top = mHeader_mc.y + mHeader_mc.BaseHeight + LayoutUtils.CONTENT_TOP_MARGIN; // Content is below of header.
      float bottom = LayoutUtils.TAB_BAR_H;
      // Content rect to fit.
      mResizedRect = LayoutUtils.CalculateContentRect(top, bottom);
      // Content is designed 1024 units wide; a 768-wide rect gives a scale of 0.75.
      mResizedScale = mResizedRect.width / 1024f;
    }
    /// <summary>
    /// Add children.
    /// </summary>
    protected void AddChildren()
    {
      AddAsset();
      AddHeader();
      // Layout must run after AddHeader, which it positions, and before the scroll or maintenance
      // view reads mResizedRect.
      Layout();
      if (mStatus != null && mStatus.IsMaintenance)
      {
        AddMaintenanceView();
      }
      else
      {
        AddScrollView();
      }
    }
    /// <summary>
    /// Add content items.
    /// </summary>
    protected virtual void AddScrollItems()
    {
      // Subclasses override this to build the list content; the base gives an empty clip of zero
      // height.
      mScrollItem_mc = new MovieClip();
    }
    /// <summary>
    /// Add header.
    /// </summary>
    private void AddHeader()
    {
      RemoveHeader();
      // mVCItemList must not be null here, because the header price comes from it.
      mHeader_mc = new StarPieceHeaderView(mVCItemList.AddMaxBoxSlotItem.Price);
      mAsset_mc.addChild(mHeader_mc);
    }
    /// <summary>
    /// Remove header.
    /// </summary>
    private void RemoveHeader()
    {
      if (mHeader_mc != null)
      {
        mHeader_mc.Destroy();
        mAsset_mc.removeChild(mHeader_mc);
        mHeader_mc = null;
      }
    }

    /// <summary>
    /// Add scroll view.
    /// </summary>
    private void AddScrollView()
    {
      AddScrollItems();
      mScrollView_mc = new ScrollView(mResizedRect.width, mResizedRect.height, 5f * mResizedScale, 40f * mResizedScale, 0);
      mScrollView_mc.AddItem(mScrollItem_mc);
      // Content height comes from the built items, so AddScrollItems must fill mScrollItem_mc
      // first.
      mScrollView_mc.ContentSize = new Vector2(mResizedRect.width, mScrollItem_mc.height);
      mScrollView_mc.ScrollBarHidden = true;
      // Index 0 puts the list behind the header.
      mAsset_mc.addChildAt(mScrollView_mc, 0);
      mScrollView_mc.x = (LayoutUtils.STAGE_W - mResizedRect.width) * 0.5f;
      mScrollView_mc.y = mResizedRect.y;
    }
    /// <summary>
    /// Remove scroll view.
    /// </summary>
    private void RemoveScrollView()
    {
      if (mScrollView_mc != null)
      {
        mScrollView_mc.Destroy();
        mAsset_mc.removeChild(mScrollView_mc);
        mScrollView_mc = null;
      }
    }
    /// <summary>
    /// Add maintenance view.
    /// </summary>
    private void AddMaintenanceView()
    {
      mMaintenanceView_mc = new MaintenanceView(mStatus.MaintenanceMessage, "＜メンテナンス中＞", 800f);
      mAsset_mc.addChild(mMaintenanceView_mc);
      Scale(mMaintenanceView_mc, mResizedScale);
      mMaintenanceView_mc.x = LayoutUtils.STAGE_W * 0.5f;
      // The notice sits four tenths of the way down the free space, a little above center.
      mMaintenanceView_mc.y = mResizedRect.y + (mResizedRect.height - mMaintenanceView_mc.height) * 0.4f;
    }
    /// <summary>
    /// Remove maintenance view.
    /// </summary>
    private void RemoveMaintenanceView()
    {
      if (mMaintenanceView_mc != null)
      {
        mMaintenanceView_mc.Destroy();
        mMaintenanceView_mc = null;
      }
    }
  }
}
