/*
 * Cup view for the totalization term. It passes TOTALIZATION to the abstract cup term base,
 * supplies its own asset clip and a top margin of 70, and sets up only the detail button.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  /// <summary>家族対抗杯集計期間中View</summary>
  public class CupTotalizationTermView : AbstractCupTermView
  {
    public CupTotalizationTermView(Rect rect, CupInfoModel info) : base(rect, BattleScheduleTerm.TOTALIZATION, info) {
      // Build is called here in the constructor body, and the detail button is initialised after
      // it.
      Build();
      InitButtons();
    }

    public override void Destroy() {
      base.Destroy();
    }

    protected override void Layout() {
      base.Layout();
    }

    protected override pumpkin.display.MovieClip CreateAsset() { return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupTotalizationTermView"); }
    protected override void AddChildren() {
      base.AddChildren();
    }
    protected override float GetTopMargin() { return 70; }

    // --- private methods ---

    private void InitButtons() {
      InitDetailButton();
    }
  }
}
