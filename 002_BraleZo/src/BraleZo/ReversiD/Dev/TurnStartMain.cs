/*
 * Provides a development screen for previewing battle result views and turn-start banners. Start
 * sets the server prefix, camera and frame rate, then loads one SWF bundle and sets isReady as the
 * last step of that serial routine. OnGUI draws nothing until then, so no button can create a view
 * before its bundle has loaded.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Views;

using BraleZo.ReversiD.Battles.Views;
namespace BraleZo.ReversiD.Dev
{
    public class TurnStartMain : MonoBehaviour
    {
        /// <summary>
        /// Written only by the final step of the loading routine that Start begins.
        /// </summary>
        private bool isReady;

        void Start()
        {
            var uri = "qa1-";

            ApplicationSettings.ApiSubDomain = uri + "api";
            ApplicationSettings.MatchSubDomain = uri + "match";
            ApplicationSettings.ExtSubDomain = uri + "ext";
            ApplicationSettings.UpdateAPIModeInstance();

            UniSWFUtils.Initialize("2D Camera");

            FPSManager.ChangeFPS(FPS.LOW);

            StartCoroutine(
                Routine.Serial(
                AssetBundleUtils.Initialize(),
                AssetBundleUtils.InitializaSWF(new string[] { "battle@battleUI_common.swf" }),
                Routine.Func(() => { this.isReady = true; })
                ));
        }

        void OnGUI()
        {
            if (!isReady)
            {
                return;
            }

            var button = MockGUI.GetButtonStyle(20);
            var x = Screen.width;
            var y = Screen.height;

            // The result buttons share a row at 70% of the height, each 33% wide, so the three
            // fill 99% of the width. The two turn buttons are full-width rows at 80% and 90%.
            if (GUI.Button(new Rect(0, y - y * 0.3f, x * 0.33f, y * 0.1f), "win", button))
            {
                BattleResultView.Create(BattleResult.WIN, Region.BLACK, null, null);
            }
            if (GUI.Button(new Rect(x * 0.33f, y - y * 0.3f, x * 0.33f, y * 0.1f), "lose", button))
            {
                BattleResultView.Create(BattleResult.LOSE, Region.BLACK, null, null);
            }
            if (GUI.Button(new Rect(x * 0.33f * 2, y - y * 0.3f, x * 0.33f, y * 0.1f), "stage clear", button))
            {
                BattleResultView.Create(BattleResult.CLEAR, Region.BLACK, null, null);
            }

            if (GUI.Button(new Rect(0, y - y * 0.2f, x, y * 0.1f), "your turn", button))
            {
                var turnStart = TurnStartDisplay.Create(PlayerType.PLAYER, Region.BLACK);
                // The coroutine runs on this MonoBehaviour, so it stops if the object is disabled
                // or destroyed. The player banner passes true and the enemy banner passes false.
                StartCoroutine(turnStart.Show(true));
            }
            if (GUI.Button(new Rect(0, y - y * 0.1f, x, y * 0.1f), "enemy turn", button))
            {
                var turnStart = TurnStartDisplay.Create(PlayerType.OPPONENT, Region.WHITE);
                StartCoroutine(turnStart.Show(false));
            }

        }
    }
}
