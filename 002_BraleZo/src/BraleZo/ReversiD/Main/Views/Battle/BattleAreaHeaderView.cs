/*
 * Builds a battle area's banner header: one asset clip holding a frame clip at the back and a
 * BattleAreaCell drawn for the area. The constructor creates all children before Layout runs,
 * because Layout positions and clips the cell and scales the asset. CreateFrame, CreateCell and
 * GetClipRect are virtual, so a subclass can change the frame art, the cell type and the visible
 * clip height while keeping this build order.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>エリアページのヘッダービュー</summary>
  public class BattleAreaHeaderView : AppDisplayObjectContainer
  {
    // ==========================================================================
    //  Static
    // ==========================================================================

    private const float IMAGE_LEFT_MARGIN = 198;  // 0xc6

    // ==========================================================================
    //  Member
    // ==========================================================================

    private IBattleArea mArea;
    /// <summary>
    /// The cell is null before AddCell and after RemoveCell, which is why RemoveCell checks it.
    /// </summary>
    private BattleAreaCell mCell_mc;
    private MovieClip mFrame_mc;

    // ==========================================================================
    //  Projectu Method
    // ==========================================================================

    public BattleAreaHeaderView(IBattleArea area) {
      mArea        = area;

      AddChildren();
      Layout();
    }

    public override void Destroy() {
      base.Destroy();

      RemoveCell();
    }

    /// <summary>
    /// This scales with the asset, so it gives a different value after Layout. At a scaleX of 0.5
    /// it returns 14.
    /// </summary>
    public float ShadowOffset { get { return 28 * mAsset_mc.scaleX; } }

    // ==========================================================================
    //  Override Method
    // ==========================================================================

    protected override void Layout() {
      base.Layout();

      mCell_mc.x          = IMAGE_LEFT_MARGIN;
      mCell_mc.clipRect   = GetClipRect();

      var rectBanner = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
      // The width ratio is taken against 1024, so a banner rect 768 wide gives a scale of 0.75.
      var scaleX     = rectBanner.width / 1024;
      Scale(mAsset_mc, scaleX);

      // The asset is centered using its width after scaling, so Scale must run first.
      mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
      mAsset_mc.y = 102* LayoutUtils.SCALE_X;     // 71 + 28 + 3
    }

    protected virtual Rect GetClipRect() {
      return new Rect(0, 0, 957, 285);
    }

    protected virtual MovieClip CreateFrame() {
      return LinkageSWF.CreateMovieClip(
          LinkageSWF.BATTLE_COMMON, "BannerFrame"
      );
    }

    private void AddChildren() {
      AddAsset();

      AddFrame();
      AddCell();
    }

    private void AddFrame() {
      mFrame_mc = CreateFrame();
      // Index 0 puts the frame behind everything added to the asset, including the cell that
      // AddCell adds next.
      mAsset_mc.addChildAt(mFrame_mc, 0);
    }

    protected virtual BattleAreaCell CreateCell() {
      return BattleAreaCell.Create(mArea, null);
    }

    private void AddCell() {
      // Any earlier cell is cleared first, so a repeated AddCell does not stack two cells.
      RemoveCell();
      mCell_mc = CreateCell();
      mCell_mc.Update(mArea);
      mCell_mc.StartAutoRotateMessageIfExists();
      mAsset_mc.addChild(mCell_mc);
      mCell_mc.SetFlagIconVisibility(false);
    }

    private void RemoveCell() {
      if (mCell_mc != null) {
        mCell_mc.Destroy();
        mAsset_mc.removeChild(mCell_mc);
        mCell_mc = null;
      }
    }

  }
}
