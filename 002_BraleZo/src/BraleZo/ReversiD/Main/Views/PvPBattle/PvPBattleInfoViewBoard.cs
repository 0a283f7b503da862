/*
 * Draws a small preview of a PvP board by placing icon clips on a six-column grid. It reads the
 * cell data for mBoardId from the PvP board JSON list. For each cell it maps the owner and then
 * the content to frame numbers of the same "BoardInfoIcon" clip, and frame 0 means no icon. Each
 * icon it adds is also kept in mIcons so that Destroy can remove it.
 */
using System;
using UniLinq;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.PvPBattle {
    public class PvPBattleInfoViewBoard : AppDisplayObjectContainer {
        /// <summary>
        /// Matched against the "id" field of each entry in BattleBoardJSON.PvPBoardJSONList.
        /// </summary>
        private string mBoardId;
        private List<MovieClip> mIcons;

        public PvPBattleInfoViewBoard(MovieClip asset, string boardId) : base(asset) {
            mBoardId = boardId;
            mIcons = new List<MovieClip> ();

            AddChildren ();
            Layout ();
        }

        #region Overrides

        public override void Destroy () {
            if (mIcons != null) {
                for (int i = 0, max = mIcons.Count; i < max; i++) {
                    removeChild (mIcons [i]);
                }
                mIcons = null;
            }
            removeAllChildren ();
            base.Destroy ();
        }

        protected override void Layout () {
            base.Layout ();
        }

        #endregion

        #region Add Remove

        private void AddChildren() {
            var board = BattleBoardJSON.PvPBoardJSONList.FirstOrDefault (x => x ["id"].Value == mBoardId);
            // If the id is not found, or the entry has no "board" array, the view only logs a
            // warning and stays empty.
            if (board == null || board ["board"] == null) {
                UnityEngine.Debug.LogWarning ("no board json. id: " + mBoardId);
                return;
            }

            var count = board ["board"].Count;
            for (int i = 0; i < count; i++) {
                // Cells are laid out row by row, six per row, 55 units apart, starting at (39,
                // 86). For example, i = 7 gives column 1 and row 1, which is x = 94 and y = 141.
                int x = 39 + 55 * (i % 6);
                int y = 86 + 55 * (int)Math.Floor((double)i / 6d);

                var cell = board ["board"] [i];

                // The owner marker is added before the content icon, so the content icon draws on
                // top of it.
                var targetFrame = GetTargetFrame (cell);
                if (targetFrame != 0) {
                    AddIcon (targetFrame, x, y);
                }

                var iconFrame = GetIconFrame (cell);
                if (iconFrame != 0) {
                    AddIcon (iconFrame, x, y);
                }
            }
        }

        private int GetTargetFrame(SimpleJSON.JSONNode cell) {
            // A black owner maps to frame 12 and a white owner to frame 13. Any other value gives
            // 0, so no marker is drawn.
            var frame = cell ["owner"].Value == "black" ? 12 :
                cell ["owner"].Value == "white" ? 13 : 0;
            return frame;
        }

        private int GetIconFrame(SimpleJSON.JSONNode cell) {
            int frame = 0;

            // The checks run in order, so a "B" or "W" value wins over any cell type. A "power"
            // cell only gets an icon when its target is one of g, e, d or a, and any other
            // combination stays at frame 0.
            if (cell ["value"].Value == "B") {
                frame = 1;
            } else if (cell ["value"].Value == "W") {
                frame = 2;
            } else if (cell ["type"].Value == "hole") {
                frame = 3;
            } else if (cell ["type"].Value == "heal") {
                frame = 7;
            } else if (cell ["type"].Value == "thorn") {
                frame = 8;
            } else if (cell ["type"].Value == "damage") {
                frame = 9;
            } else if (cell ["type"].Value == "power" && cell ["target"].Value == "g") {
                frame = 4;
            } else if (cell ["type"].Value == "power" && cell ["target"].Value == "e") {
                frame = 5;
            } else if (cell ["type"].Value == "power" && cell ["target"].Value == "d") {
                frame = 6;
            } else if (cell ["type"].Value == "power" && cell ["target"].Value == "a") {
                frame = 11;
            } else if (cell ["type"].Value == "orange_q") {
                frame = 10;
            }

            return frame;
        }

        /// <summary>
        /// Every icon is a new instance of the same clip, stopped on the given frame.
        /// </summary>
        private void AddIcon(int frame, int x, int y) {
            var icon = LinkageSWF.CreateMovieClip (LinkageSWF.PVP_READY, "BoardInfoIcon");
            icon.x = x;
            icon.y = y;
            icon.gotoAndStop (frame);
            addChild (icon);

            mIcons.Add (icon);
        }

        #endregion
    }
}
