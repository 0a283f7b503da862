/*
 * Preparation-term variant of the cup view. It builds the shared asset and wires both the deck and
 * detail buttons inside it. When the player's point total is positive, it also adds a point badge
 * above the asset. The badge's offset feeds GetTopMargin, so the scroll view leaves room for it.
 * AddPlate is not called here, so the base StartAnimation does nothing for this view.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>
  /// カップ戦の「準備期間」ビュー上のクラス
  /// </summary>
  public class CupPreparationTermView : AbstractCupTermView
  {
    private pumpkin.display.MovieClip mPointContainer_mc;
    private BitmapFontDisplay mPoint_mc;
    /// <summary>
    /// Initializes a new instance of the <see cref="T:CupPreparationTermView"/> class.
    /// </summary>
    /// <param name="rect">Rect.</param>
    /// <param name="info">Info.</param>
    public CupPreparationTermView(Rect rect, CupInfoModel info) : base(rect, BattleScheduleTerm.PREPARATION, info)
    {
      this.Build();
      this.InitButtons();
    }

    /// <summary>
    /// 破棄する
    /// </summary>
    public override void Destroy()
    {
      // Base teardown runs first; the point display is destroyed afterwards and its field cleared.
      base.Destroy();
      if (null != mPoint_mc)
      {
        mPoint_mc.Destroy();
        mPoint_mc = null;
      }
    }

    /// <summary>
    /// Layout this instance.
    /// </summary>
    protected override void Layout()
    {
      base.Layout();
    }

    /// <summary>
    /// CreateAsset
    /// </summary>
    protected override pumpkin.display.MovieClip CreateAsset()
    {
      return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupPreparationTermView");
    }

    /// <summary>
    /// Adds the children.
    /// </summary>
    protected override void AddChildren()
    {
      base.AddChildren();
      this.AddPointsIfExists();
    }

    /// <summary>
    /// ボタンを押した際に入る余白を返す
    /// </summary>
    /// <returns>The top margin.</returns>
    protected override float GetTopMargin()
    {
      // Adds the badge's distance above the asset. For example, a 120-high container sits at y
      // -200, giving 300 before AddScrollView scales it. Without points the container is null and
      // the margin is 100.
      return 100f + (null != mPointContainer_mc ? Math.Abs(mPointContainer_mc.y) : 0);
    }

    /// <summary>
    /// 保有ポイントを表示（条件付き）
    /// </summary>
    private void AddPointsIfExists()
    {
      // Zero or negative points skip the badge, leaving both point fields null.
      if (mCupInfo.BattleArea.Point <= 0)
      {
        return;
      }

      mPointContainer_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupColosseumPointView");
      mPointContainer_mc.x = (mAsset_mc.width - mPointContainer_mc.width) * 0.5f;
      // The container's bottom edge sits 80 pixels above the asset's top.
      mPointContainer_mc.y = -mPointContainer_mc.height - 80f;
      mAsset_mc.addChild(mPointContainer_mc);

      // The text is the point value followed by P; for example, 1234 becomes 1234P.
      mPoint_mc = BitmapFontDisplayFactory.Create(NumberStyle.SILVER164, mCupInfo.BattleArea.Point + "P");
      mPoint_mc.Size = 71f;

      pumpkin.display.MovieClip circleAsset = IconFactory.CupPoint_Circle(62f);
      pumpkin.display.DisplayObjectContainer point_mc = new pumpkin.display.DisplayObjectContainer();
      point_mc.addChild(circleAsset);
      point_mc.addChild(mPoint_mc);
      // The number sits to the right of the circle icon with a 6-pixel gap.
      mPoint_mc.x = circleAsset.width + 6f;

      pumpkin.display.MovieClip base_mc = AppDisplayObjectContainer.AsMovieClip(mPointContainer_mc, "base_mc");
      // When the circle plus number is wider than base_mc, the group is shrunk to 60 pixels
      // narrower than base_mc, with scaleY copied from scaleX to keep proportions; for example,
      // base 400 and group 500 give width 340 and scale 0.68.
      if (base_mc.width < point_mc.width)
      {
        this.addChild(point_mc);
        point_mc.width = base_mc.width - 60f;
        point_mc.scaleY = point_mc.scaleX;
      }
      // Centered inside base_mc and moved 2 pixels up.
      point_mc.x = (base_mc.width - point_mc.width) * 0.5f;
      point_mc.y = (base_mc.height - point_mc.height) * 0.5f - 2f;
      base_mc.addChild(point_mc);
    }

    /// <summary>
    /// Inits the buttons.
    /// </summary>
    private void InitButtons()
    {
      // Unlike the battle term, both buttons live in the asset here.
      this.InitDeckButton();
      this.InitDetailButton();
    }
  }
}
