/*
 * Test scene for the deadly poison level-up effect. After the base Setup, it builds one empty cell
 * holding a piece under the "board" object and starts initializing the battle object pool for one
 * object. Each frame it draws a full-width button at the bottom; pressing it plays the effect on
 * that cell with a fixed id. It also draws a label in the top-left corner.
 */
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Battles.Presentations;
using System.Collections;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Dev;

public class DeadlyPoisonTest : TestSceneBase
{

    private GameBoardCellView cell;
    private GamePiece piece;

    private readonly string uqid = "uqid";

    private IEnumerator Start()
    {
        yield return Setup();
        
        GameObject board = GameObject.Find("board");

        cell = GameBoardFactory.CreateEmptyCellView("cell");
        piece = GameBoardFactory.CreateGamePiece("piece");
        cell.Piece = piece;
        // Parented after the piece is assigned; the local rotation is reset below so the cell
        // lines up with the board.
        cell.transform.parent = board.transform;
        cell.transform.localRotation = Quaternion.identity;

        // Started but not awaited, so Start finishes before the pool is ready.
        UnityUtils.StartCoroutine(BattleObjectPool.Initialize(1));
    }

    private void OnGUI()
    {
        var buttonStyle = MockGUI.GetButtonStyle(15);

        int x = Screen.width, y = Screen.height;

        // The button height is a tenth of the screen width (sw is reused as sh).
        int sw = x / 10;
        int sh = sw;

        int ix = 0;
        int iy = y - (sh);
        if (GUI.Button(new Rect(ix, iy, x, sh), "Grow", buttonStyle))
        {
            StartCoroutine(BattlePresentation.CreateDeadlyPoisonLvUpEffect(cell, uqid));
        }

        iy -= (sh);
        // Seconds since startup wrapped into the 0–2 range.
        GUI.Label(new Rect(0, 0, x, 29), (Time.realtimeSinceStartup % 2f).ToString());
    }
}
