/*
 * Navigation controller for the battle tab. It starts a BGM track when created and pushes
 * BattleTopViewController the first time it appears with an empty stack. It unloads all materials
 * on Destroy and uses the PvP navigation bar. GetSelectedTabLiliaNavIconRequired decides whether
 * this tab still needs the Lilia navigation icon, based on the current screen and the controllers
 * on the stack.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
  public class BattleNavigationController : AppNavigationController
  {
    // == constructor ==

    public BattleNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController) : base(container, tabBarController, true)
    {
      AudioUtils.PlayBGM("mus014");
    }

    // == public methods ==

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      EnabledBackHardKey(true);

      // The top screen is pushed only when the stack is empty, so later Appears keep the existing
      // stack.
      if (IsEmptyViewController) {
        PushViewController(new BattleTopViewController(ContentView), destinationContent, navigationOptions);
      }
    }

    public override void Disappear (bool animated)
    {
      base.Disappear(animated);
    }

    public override void Destroy ()
    {
      // ここで全クリア
      MaterialManager.UnloadAllMaterials();

      base.Destroy ();
    }

    /// <summary>
    /// Returns true only when the Lilia tab is PVP_BATTLE, this controller is not at its top, and
    /// the first required status bit has its target screen neither current nor on the stack. Bits
    /// are checked in the order QUICK_BATTLE, CLASSMATCH, DAIRY_COLOSSEUM, QUEST, and the first
    /// required one decides. For example, if QUICK_BATTLE is required and VsPlayerTopViewController
    /// is current, the result is false and later bits are never checked.
    /// </summary>
    public override bool GetSelectedTabLiliaNavIconRequired ()
    {
      TabContent tabContent = LiliaNavHelper.GetCurrentLiliaNavTabContent();
      if (tabContent != TabContent.PVP_BATTLE) {
        return false;
      }

      if (IsTop) {
        return false;  // top
      }

      if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE)) {
        if (CurrentViewController is VsPlayerTopViewController) {
          return false;
        }
        else if (Contains<PracticeBattleTopViewController>()) {
          return false;
        }
        return true;
      }

      if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH)) {
        if (CurrentViewController is VsPlayerTopViewController) {
          return false;
        }
        else if (Contains<ClassMatchTopViewController>()) {
          return false;
        }
        return true;
      }

      if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM)) {
        if (CurrentViewController is VsPlayerTopViewController) {
          return false;
        }
        else if (Contains<ColosseumViewController>()) {
          var colosseum = this.GetViewController<ColosseumViewController>();
          // When a colosseum is on the stack, the icon stays only if that colosseum is not the
          // dairy one.
          return (colosseum.IsDairyColosseum == false);
        }
        return true;
      }

      // CPU戦はTOPから一回クリックする構造になっているのでアイコンは商法

      if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST)) {
        // For QUEST, the screen to check is VsCpuTopViewController rather than
        // VsPlayerTopViewController.
        if (CurrentViewController is VsCpuTopViewController) {
          return false;
        }
        else if (Contains<QuestListViewController>()) {
          return false;
        }
        return true;
      }

      return false;
    }

    // == protected method ==

    protected override NavigationBar CreateNavigationBar(System.Action<NavigationBar> callback)
    {
      return new NavigationBarPvPBattle(callback);
    }
  }
}
