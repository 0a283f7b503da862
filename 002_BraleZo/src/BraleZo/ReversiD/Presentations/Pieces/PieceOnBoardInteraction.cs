/*
 * Board pieces use only the base long press and touch end gestures. On a long press that passes
 * the secret check, it clears the backstage selection and highlights the cells where pieces can be
 * put, except in how-to-battle mode, and then shows this piece's detail.
 */
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Presentations.Pieces
{
    /// <summary>
    /// 配置されている駒を管理するスクリプト。タッチやセレクトするときの処理はBSのキャラクターと同じ処理
    /// </summary>
    public class PieceOnBoardInteraction : PieceInteraction
    {
        protected override void ShowCharacterDetailPanel(ITouchMessage message)
        {
            if (!CheckShowCharacterCondition(message))
            {
                return;
            }

            //ゲームモードがBattleの時
            if (!ApplicationSettings.IsGameModeHowToBattle)
            {
                BackstagePresentation.PlayerBS.UnSelectGameFigure();
                ComboablePresentation.HighlightPuttableCells();
            }
            // Shows the detail for this piece's own UqId; how-to-battle mode skips only the
            // selection reset and the highlight.
            ShowCharaDetail();
        }
    }
}
