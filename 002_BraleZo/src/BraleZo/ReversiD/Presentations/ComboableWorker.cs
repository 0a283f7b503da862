/*
 * Works out, for each card, which board cells lead to pattern matches if that card is placed. The
 * constructor fixes the candidate cells for the side whose turn it is. DoWork then passes every
 * card to RegisterBSPiece, which simulates a placement on a cloned game master for each candidate
 * cell and stores the grouped cell views in Cache. IsComp is raised once DoWork ends, even if a
 * card failed, so a poller can then read Cache.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Presentations
{
    /// <summary>
    /// 置くと設定コンボに繋がるマスを特定する処理をスレッドで実行する
    /// </summary>
    public class ComboableWorker
    {
        /// <summary>
        /// Volatile, so a thread other than the one running DoWork reads the current value rather
        /// than a stale cached one.
        /// </summary>
        public volatile bool IsComp;

        readonly GameMaster _gm;
        readonly List<ICard> _cards;
        readonly List<ICell> puttableCells;
        public readonly Dictionary<ICard, ComboableInfo> Cache;

        public ComboableWorker(GameMaster gameMaster, List<ICard> cards)
        {
            _gm = gameMaster;
            _cards = cards;
            // The candidate list comes from IsPlayersTurn at construction time, while
            // RegisterBSPiece reads IsPlayersTurn again for the region on each call.
            Cache = new Dictionary<ICard, ComboableInfo>();
            // ゴリ押しですが相手・プレイヤーそれぞれにおけるマスを取得
            puttableCells = _gm.IsPlayersTurn
                ? _gm.PlayerPuttableCells
              : _gm.OpponentPuttableCells;
        }

        public void DoWork()
        {
            try
            {
                _cards.ForEach(RegisterBSPiece);
            }
            catch (Exception e)
            {
                Debug.LogError("a error occured in ComboableWorker");
                Debug.LogError(e);
            }
            finally
            {
                // Set in finally so a poller is not left waiting when a card throws; Cache then
                // holds only the cards that finished.
                IsComp = true;
            }
        }

        private void RegisterBSPiece(ICard selected)
        {
            if (selected == null) return;
            // Skips cards already cached, so a card listed twice is simulated only once.
            if (Cache.Keys.Contains(selected)) return;

            var region = _gm.IsPlayersTurn
                ? _gm.PlayersRegion
                : _gm.OpponentsRegion;

            var board = GameBoardView.Instance;

            // Each candidate cell gets its own Clone, so the simulations leave the live game
            // master unchanged; with 3 candidate cells, one card costs 3 clones.
            try
            { 
         // 置けるセル毎に置いてみて、
                var cPairs = puttableCells
                    .Select(cell => _gm.Clone().PutPiece_Simulation(region, selected, cell.Location))
                    .ToList();

                // パターンにヨって分類
                var BCells = cPairs
                    .Where(cpair => cpair.Path.Contains("4C"))
                  .Select(cpair => cpair.PlacedLocation)
                    .Select(loc => board[loc.Col, loc.Row]);

                // Like BCells, this is a deferred query over the materialized cPairs list, so its
                // board lookups run only when the query is enumerated.
                var EEells = cPairs
                    .Where(cpair => cpair.Path.Contains("4E"))
                    .Select(cpair => cpair.PlacedLocation)
                    .Select(loc => board[loc.Col, loc.Row]);

                var comboableCells = new List<GameBoardCellView>();

                // Flattens ComboLoc from every "4E" result into one list and keeps duplicates when
                // two placements share a combo cell.
                cPairs
                    .Where(cpair => cpair.Path.Contains("4E"))
                    .Select(cpair => cpair.ComboLoc)
                    .ToList()
                    .ForEach(combos =>
                    {
                        combos.ForEach(loc =>
                        {
                            comboableCells.Add(board[loc.Col, loc.Row]);
                        });
                    });

                Cache.Add(
                    selected,
                    new ComboableInfo(
                        BCells,
                        EEells,
                        comboableCells
                    )
                );
            }
            catch (Exception e)
            {
                // A failure here drops only this card from Cache, and the loop in DoWork moves on
                // to the next card.
                Debug.LogError(string.Format("{0}の置けるマス検索に失敗\n{1}", selected, e));
            }
        }
    }
}
