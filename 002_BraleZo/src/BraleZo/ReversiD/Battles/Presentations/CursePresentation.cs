/*
 * Builds coroutines for curse visuals on the backstage. CurseEffect plays together a per-piece
 * effect for every cursed backstage entry, a sound choice and a delayed HP bar effect for the
 * total curse damage. PlaySE picks the sounds from the display statuses the pieces now show.
 * RemoveCurse clears the current card's curse display, and ClearAll returns every pooled curse
 * object.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using System.Collections;
using System.Linq;


namespace BraleZo.ReversiD.Battles.Presentations {
  public static class CursePresentation {
    public static IEnumerator CurseEffect(RoutingVisitor visitor, ModelVisitor mVisitor) {
      // Nothing plays when no 2M routes were invoked or the total curse damage is zero.
      if (visitor.Invoked_2M.Count == 0 || mVisitor.Curse.GetTotalCurseDmg() == 0) {
        return Routine2.Empty();
      }
      var battleUI = mVisitor.IsPlayersTurn ? (IBattleUI)PlayerUI.Instance : (IBattleUI)EnemyUI.Instance;
      var backstage = mVisitor.Deck_self.BackStage;

      // Lazy delays building the parallel set until the routine runs, so the cursed entries and
      // damage values are read at that moment.
      return Routine2.Lazy(delegate {
        // The HP bar effect starts SHOW_DAMAGE_DELAY + 0.3 seconds in and is given an end time of
        // 2.5.
        return Routine2.Parallel(
        Routine2.Parallel(backstage.AllEntries.Where(bspiece => mVisitor.Curse.HasCursed(bspiece.UqId))
          .Select(bspiece => battleUI.CurseEffect(bspiece.UqId, mVisitor.Curse.GetCurseDmg(bspiece.UqId), mVisitor.Curse.GetCurseAmount(bspiece.UqId)))
        ),
        Routine2.Func(delegate { PlaySE(battleUI); }),
        Routine2.Then(
          CurseDisplay.SHOW_DAMAGE_DELAY + 0.3f,
          battleUI.Hpbar.ShowCurseFX(mVisitor.TurnCount, mVisitor.Curse.GetTotalCurseDmg())
        ).EndTime(2.5f));
      });
    }

    static void PlaySE(IBattleUI battleUI) {
      var bsViews = battleUI.BackStagePieces.Where(bspiece => bspiece.CurseDisplay != null);
      var status = bsViews.Select(bspiece => bspiece.CurseDisplay.Status).ToList();

      // With statuses MORE and STAY, sounds 052, 051 and 051 play; with MORE and NEW, only 052 and
      // 050 play.
      if (status.Contains(CurseDisplayStatus.MORE)) {
        AudioManager.PlayAudioEvent("sfx_btl052");//more
        if (!status.Contains(CurseDisplayStatus.NEW)) {//既存の分も増えるアニメが同時発生するようならotherも流す
          AudioManager.PlayAudioEvent("sfx_btl051");//other
        }
      }

      if (status.Contains(CurseDisplayStatus.NEW)) {      
        AudioManager.PlayAudioEvent("sfx_btl050");//new
      }
      else if (status.Contains(CurseDisplayStatus.STAY)) {
        AudioManager.PlayAudioEvent("sfx_btl051");//other
      }
    }

    public static IEnumerator RemoveCurse(ModelVisitor mVisitor, bool hasAnyCurse) {
      var id     = mVisitor.Card.UqId;
      var bsView = mVisitor.IsPlayersTurn ? (IBattleUI)PlayerUI.Instance : (IBattleUI)EnemyUI.Instance;

      // The -1 damage and 0 amount are passed only once the card is no longer cursed.
      return Routine2.Parallel(
        /// タイミングの都合で2が呼ばれたにもかかわらずHasCurseがfalseになっている視認を回避 
        !mVisitor.Curse.HasCursed(id) ?
          bsView.CurseEffect(id, -1, 0) :
          Routine2.Empty()
      );
    }

    internal static void ClearAll() {
      BattleObjectPool.CursePool.ReturnAll();
      BattleObjectPool.CurseMiniPool.ReturnAll();
    }
  }
}
