/*
 * Wraps a quest button clip and, when a bonus list exists, adds a footer duration bar that rotates
 * the bonus messages. Update advances the bar, and IsBonusDisplay reports whether it was added.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
  public class VsCpuQuestButtonView : AppDisplayObjectContainer
  {
    private RotationMessageDurationView mMessage_mc;

    public VsCpuQuestButtonView(MovieClip asset, ImmutableBonusListModel bonusList) : base(asset) {
      AddChildren(bonusList);
      Layout();     // ボタンの座標取得の関係で必要
    }

    public bool IsBonusDisplay { get { return mMessage_mc != null; } }

    public override void Destroy() {
      if (mMessage_mc != null) { mMessage_mc.Destroy(); mMessage_mc = null; }
      base.Destroy();
    }

    public void Update() {
      // Without a bonus bar, Update does nothing.
      if (mMessage_mc != null) { mMessage_mc.AnimateNextMessage(); }
    }

    private void AddChildren(ImmutableBonusListModel bonusList) {
      // Add Message
      if (bonusList != null && bonusList.Exist) {
        // A null list, or one that reports nothing, leaves mMessage_mc null, which makes
        // IsBonusDisplay false.
        mMessage_mc = RotationMessageDurationView.CreateFooterDurationBar();
        mMessage_mc.y = 177;    // footer + footer Balloon
        mMessage_mc.Update(Color.white, 0, bonusList);
        mAsset_mc.addChild(mMessage_mc);
      }
    }
  }

}
