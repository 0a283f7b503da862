/*
 * Draws a board pattern as icons on a 6-column grid, looking the board up by id in
 * BattleBoardJSON.BoardJSONList. Each cell can add up to two BoardInfoIcon clips: an owner marker
 * first, then a content icon above it. Each icon's frame is chosen from the cell's fields, with 0
 * meaning nothing to draw. The created clips are kept in mIcons so Destroy can remove them.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using pumpkin.display;
using SimpleJSON;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    /// <summary>
    /// お題のボード表示
    /// PvPBattle/EditDeckView「ボードを選ぶ」の表示に使用。BattleBoardView.swf / "board_1"〜"board_12"
    /// 用語定義、カードの表示パターンなどは表示パターン (BattleBoardView.swf) を参照。
    /// 
    /// パラメータ
    /// asset: 呼び元は asset を生成して処置してください。
    /// boardId: 表示させるパターン。"board_1"等
    /// </summary>
    public class BattleBoardView : AppDisplayObjectContainer
    {
        string mBoardId;
        List<MovieClip> mIcons;

        public BattleBoardView (MovieClip asset, string boardId) : base (asset)
        {
            // mBoardId and mIcons must be set before AddChildren, which looks the board up by id
            // and appends to the list.
            mBoardId = boardId;
            mIcons = new List<MovieClip> ();

            AddChildren ();
            Layout ();
        }

        public override void Destroy ()
        {
            if (mIcons != null) {
                for (int i = 0, len = mIcons.Count; i < len; ++i) {
                    removeChild (mIcons[i]);
                }
                mIcons = null;
            }
            // After the tracked icons are removed, removeAllChildren clears anything else added to
            // this container.
            removeAllChildren ();
            base.Destroy ();
        }

        protected override void Layout ()
        {
            base.Layout ();
        }

        void AddChildren()
        {
            // The first entry whose "id" equals mBoardId is used; with no match or no "board"
            // array, the view stays empty after logging a warning.
            var json = BattleBoardJSON.BoardJSONList.FirstOrDefault(x => x["id"].Value == mBoardId);
            if (json == null || json["board"] == null) {
                UnityEngine.Debug.LogWarning ("no board json. id: " + mBoardId);
                return;
            }

            for (int i = 0, len = json["board"].Count; i < len; ++i) {
                // Cells are 55 units apart from a 39,86 origin; e.g. i = 7 gives column 1 and row
                // 1, so x = 94 and y = 141.
                int x = 39 + 55 * (i % 6); // 1マス幅、左のマージンで計算
                int y = 86 + 55 * (int)Math.Floor((float)i / 6); // 1マス幅、上マージンで計算
                var cell = json["board"][i];

                // The owner marker is added before the content icon so the content is drawn on
                // top.
                int targetFrame = GetTargetFrame(cell);
                if (targetFrame != 0) {
                    AddIcon (targetFrame, x, y);
                }

                int iconFrame = GetIconFrame(cell);
                if (iconFrame != 0) {
                    AddIcon (iconFrame, x, y);
                }
            }
        }

        /// <summary>
        /// 白黒どちらが持ってたら見せるか
        /// </summary>
        int GetTargetFrame(JSONNode cell)
        {
            // Frame 12 for a black owner, 13 for white, and 0 for any other or missing owner.
            int targetFrame = 
                cell["owner"].Value == "black" ? 12 :
                cell["owner"].Value == "white" ? 13 : 
                0;
            return targetFrame;
        }

        /// <summary>
        /// 見せるアイコン、もしくは白黒
        /// </summary>
        int GetIconFrame(JSONNode cell)
        {
            int iconFrame = 0;

            // A "B" or "W" value takes precedence over the cell type, and "power" cells need a
            // target of g, e, d or a; anything else, including an unknown type, yields 0.
            if (cell["value"].Value == "B") {
                iconFrame = 1;
            } else if (cell["value"].Value == "W") {
                iconFrame = 2;
            } else if (cell["type"].Value == "hole") {
                iconFrame = 3;
            } else if (cell["type"].Value == "heal") {
                iconFrame = 7;
            } else if (cell["type"].Value == "thorn") {
                iconFrame = 8;
            } else if (cell["type"].Value == "damage") {
                iconFrame = 9;
            } else if (cell["type"].Value == "s_avoid") {
                iconFrame = 14;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "g") {
                iconFrame = 4;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "e") {
                iconFrame = 5;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "d") {
                iconFrame = 6;
            } else if (cell["type"].Value == "power" && cell["target"].Value == "a") {
                iconFrame = 11;
            } else if (cell["type"].Value == "orange_q") {
                iconFrame = 10;
            }

            return iconFrame;
        }

        void AddIcon (int frame, int x, int y)
        {
            var icon_mc = LinkageSWF.CreateMovieClip (LinkageSWF.PVP_READY, "BoardInfoIcon");
            icon_mc.x = x;
            icon_mc.y = y;
            // Each icon is a new clip stopped on the chosen frame.
            icon_mc.gotoAndStop (frame);
            addChild (icon_mc);

            mIcons.Add(icon_mc);
        }
    }
}
