/*
 * Taller variant of the area header. It uses the high frame art, a clip rect 503 high instead of
 * 285, and a BattleAreaEventHighCell built without the area, which the base AddCell then updates
 * with the area.
 */
using BraleZo.ReversiD.Models;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Battle
{
  public class BattleAreaHighHeaderView : BattleAreaHeaderView
  {
    public BattleAreaHighHeaderView(IBattleArea area) : base(area) { }

    protected override Rect GetClipRect() {
      return new Rect(0, 0, 957, 503);
    }

    protected override MovieClip CreateFrame() {
      return LinkageSWF.CreateMovieClip(
          LinkageSWF.BATTLE_COMMON, "BannerHighFrame"
      );
    }

    protected override BattleAreaCell CreateCell() {
      return new BattleAreaEventHighCell(null);
    }
  }
}
