/*
 * Works out, for each given card, which cells would lead to combo paths, and caches the board cell
 * views to highlight. DoWork goes through the card list once and skips null cards and cards
 * already cached. For each card it simulates a placement at every puttable cell, each on a fresh
 * clone of the game master. IsComp is set in a finally block, so it becomes true even when the
 * pass throws, and a caller polling it stops waiting either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;


namespace BraleZo.ReversiD.Battles.Presentations {
  public class ComboableWorker {
    /// <summary>
    /// Volatile so a write made on one thread is seen by reads on another.
    /// </summary>
    public volatile bool IsComp = false;
    readonly GameMaster _gm;
    readonly List<ICard> _cards;
    readonly List<ICell> puttableCells;
    public readonly Dictionary<ICard, ComboableInfo> Cache;

    public ComboableWorker(GameMaster gameMaster, List<ICard> cards) {
      _gm = gameMaster;
      _cards = cards;
      Cache = new Dictionary<ICard, ComboableInfo>();

      // Captured once, so DoWork uses the cells of whichever side had the turn when the worker was
      // built.
      puttableCells = !_gm.IsPlayersTurn ? _gm.OpponentPuttableCells : _gm.PlayerPuttableCells;
    }

    public void DoWork() {
      try {
        _cards.ForEach(RegisterBSPiece);
      }
      catch (Exception ex) {
        Debug.LogError("a error occured in ComboableWorker");
        Debug.LogError(ex);
      }
      finally {
        IsComp = true;
      }
    }

    void RegisterBSPiece(ICard selected) {
      if (selected == null) {
        return;
      }

      if (Cache.Keys.Contains(selected)) {
        return;
      }

      Region region;
      if (!_gm.IsPlayersTurn) {
        region = _gm.OpponentsRegion;
      }
      else {
        region = _gm.PlayersRegion;
      }

      // 相手が置ける箇所全てでcheckComboをしてコンボになるパターン(経路)を検索
      var board   = GameBoardView.Instance;
      try {
        // Cloning per cell keeps every simulation off the live game state; this yields one result
        // per puttable cell.
        var pairs = puttableCells.Select(cell => _gm.Clone().PutPiece_Simulation(region, selected, cell.Location)).ToList();
        // green and red stay deferred LINQ queries over pairs, so the board lookups run only when
        // they are enumerated.
        var green = pairs.Where(cpair => cpair.Path.Contains("4C")).Select(cpair => cpair.PlacedLocation).Select(loc => board[loc.Col, loc.Row]);
        var red   = pairs.Where(cpair => cpair.Path.Contains("4E")).Select(cpair => cpair.PlacedLocation).Select(loc => board[loc.Col, loc.Row]);
        var comboableCells = new List<GameBoardCellView>();
        // Flattens every combo location of every "4E" result, so a cell reached from several
        // placements appears several times.
        pairs.Where(cpair => cpair.Path.Contains("4E")).Select(cpair => cpair.ComboLoc).ToList().ForEach(combos => {
          combos.ForEach(loc => { comboableCells.Add(board[loc.Col, loc.Row]); });
        });

        Cache.Add(selected, new ComboableInfo(green, red, comboableCells));
      }
      catch (Exception ex) {
        // A failed card gets no cache entry, so a later DoWork call tries it again.
        Debug.LogError(string.Format("{0}の置けるマス検索に失敗\n{1}", selected, ex));
      }
    }
  }
}
