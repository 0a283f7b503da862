/*
 * Shows the confusion effect. While a card is confusing, a highlight jumps at random between the
 * current region's puttable cells and a stop button sits above that card's backstage piece.
 * Initialize must run to completion first, since it stores the registry, board and turn keeper and
 * loads the button. Update then starts or stops the roulette, and FixRoulette slows it down and
 * lands it on a chosen cell. The static RouletteDelay, _roulette handle and IsDoingRoulette are
 * shared between these routines.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;


namespace BraleZo.ReversiD.Battles.Presentations {
  public static class ConfusePresentation {
    static ConfusionRegistry _confuse;
    static IBoard _board;
    static ITurnRegionKeeper _regionKeeper;
    public static bool IsDoingRoulette { get; private set; }
    static IEnumerator _roulette;
    /// <summary>
    /// Extra frames each highlighted cell is held on top of one frame; Roulette reads it on every
    /// step, so changes take effect mid-spin.
    /// </summary>
    public static int RouletteDelay = 2;
    static ILocation currentLoc;
    static ConfusedSubmit _stopButton;

    public static IEnumerator Initialize(ConfusionRegistry confuse, IBoard board, ITurnRegionKeeper regionKeeper) {
      _confuse = confuse;
      _board = board;
      _regionKeeper = regionKeeper;
      var prefab = AssetBundleUtils.LoadBattleParticle("confusedSubmit", isGlobal: true);
      yield return prefab;
      _stopButton = UnityEngine.Object.Instantiate(prefab.GetAsset<GameObject>().AddComponent<ConfusedSubmit>()) as ConfusedSubmit;
      SelectedCellPresentation.Hide();
      HideStopButton();
    }

    public static void Update(string cardUqId) {
      var confuseCards = _confuse.IsConfusing(cardUqId);
      if (confuseCards) {
        StartRoulette(_regionKeeper.CurrentRegion);
        ShowStopButton(cardUqId);
      }
      else {
        StopRoulette();
        HideStopButton();
      }
    }

    /// <summary>
    /// Raises the hold by append per frame until it reaches min. For example, a hold of 2 with min
    /// 10 and append 0.5 takes 16 frames. append must be positive whenever the hold starts below
    /// min, or the loop does not end.
    /// </summary>
    public static IEnumerator FixRoulette(ILocation loc, float min, float append) {
      HideStopButton();

      float minSpeed = min;
      float speed = RouletteDelay;
      var boardView = GameBoardView.Instance;
      while (speed < minSpeed) {
        speed += append;
        RouletteDelay = Mathf.RoundToInt(speed);
        yield return null;
      }

      UnityUtils.StopCoroutine(_roulette);
      // Lowered to one frame so the next roulette starts fast; then waiting min + 1 frames lets
      // the last shown cell linger before the jump to loc.
      RouletteDelay = 1;
      for (var frm = 0; frm < minSpeed + 1; frm++) {
        yield return null;
      }
      MoveHighlight(loc, SelectedCellPresentation.Transform, boardView);
      IsDoingRoulette = false;
    }

    public static IEnumerator UpdateConfuseEffect(ModelVisitor mVisitor) {
      var hasConfused = mVisitor.ConfusionRegistry.HasAnyConfusion;
      var bsView = mVisitor.IsPlayersTurn ? BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;

      // The UI effect and the sound start together; a further 2-second wait is added only on the
      // opponent's turn when something is confused.
      return Routine2.Serial(
        Routine2.Parallel(
          bsView.BattleUI.UpdateConfuseEffect(_confuse.GetAllConfusedCards()),
          Routine2.Func(delegate {
            if (hasConfused) {
              AudioManager.PlayAudioEvent("sfx_btl045");
            }
          })),
        (!mVisitor.IsPlayersTurn && hasConfused) ? Routine2.Wait(2) : Routine2.Empty());
    }

    public static IEnumerator HideConfusionEffect() {
      BackstagePresentation.PlayerBS.BattleUI.HideConfuseEffect();
      BackstagePresentation.EnemyBS.BattleUI.HideConfuseEffect();
      yield break;
    }


    static void StartRoulette(Region turnRegion) {
      // Keeps a single roulette coroutine running, so repeated Update calls for a confusing card
      // do not restart it.
      if (IsDoingRoulette) {
        return;
      }
      IsDoingRoulette = true;
      SelectedCellPresentation.Show();

      // The cell list is taken once here, so the roulette keeps cycling these cells until it is
      // stopped.
      var puttables = _board.PuttableCells(turnRegion);
      _roulette = Roulette(puttables);
      UnityUtils.StartCoroutine(_roulette);
    }

    public static void StopRoulette() {
      IsDoingRoulette = false;
      UnityUtils.StopCoroutine(_roulette);
      SelectedCellPresentation.Hide();
    }

    //一定時間間隔で適当な置けるマスをランダムに表示
    //以前と同じマスが出ないように、かつ他のマスを表示している間隔を等間隔に見せるために
    //置けるマスの数に応じて適当な回数ランダムに表示する
    static IEnumerator Roulette(System.Collections.Generic.List<ICell> puttables) {
      var boardView = GameBoardView.Instance;
      
      var t = SelectedCellPresentation.Transform;
      var previous = puttables;

      while (true) {
        // With one cell the highlight stays put but is re-applied, with its sound, every
        // RouletteDelay + 1 frames.
        if (puttables.Count == 1) {
          MoveHighlight(puttables[0].Location, t, boardView);
          yield return null;
          for (var frm = 0; frm < RouletteDelay; frm++) {
            yield return null;
          }
          continue;
        }
        // Sorting on new Guid keys shuffles the cells.
        var cells = previous.OrderBy(i => Guid.NewGuid()).ToList();
        // If cells A, B, C ended on C, a shuffle starting with C is dropped and redrawn without
        // yielding, so no cell shows twice in a row.
        if (previous.Last().Location.Equals(cells[0].Location)) {//最後の要素の検索を避ける
          continue;
        }

        foreach (var cell in cells) {
          MoveHighlight(cell.Location, t, boardView);
          yield return null;
          for (var frm = 0; frm < RouletteDelay; frm++) {
            yield return null;
          }
        }
        previous = cells;
      }
    }

    static void MoveHighlight(ILocation loc, Transform t, GameBoardView boardView) {
      currentLoc = loc;
      t.parent = boardView.GetCellByLocation(currentLoc).transform;
      // The highlight is parented to the cell view and reset to a fixed offset above it, so it
      // follows the cell's transform.
      t.localPosition = new Vector3(0f, 1.03f, 0f);
      t.localRotation = Quaternion.identity;
      t.localScale    = Vector3.one;
      AudioManager.PlayAudioEvent("sfx_btl046");
    }

    static void ShowStopButton(string cardUqId) {

      // "不安の種"が考えられるBSPieceを検索
      if (_stopButton == null) {
        return;
      }
      // Only the player UI's backstage pieces are searched; if no piece matches, no button is
      // shown.
      var anxietyPlacedCard = PlayerUI.Instance.BackStagePieces.FirstOrDefault(p => p.CardUqId == cardUqId);
      
      if (anxietyPlacedCard == null) {
        return;
      }
      
      var dobj = anxietyPlacedCard as pumpkin.display.DisplayObjectContainer;
      // The x is 6 units right of the piece, the y is fixed at -480 in the parent's space, and
      // both are converted to global coordinates.
      var gPos = dobj.parent.localToGlobal(new Vector2(dobj.x + 6, -480));
      _stopButton.Show(gPos);
    }

    public static void HideStopButton() {
      if (_stopButton == null) {
        return;
      }
      _stopButton.Hide();
    }
  }
}
