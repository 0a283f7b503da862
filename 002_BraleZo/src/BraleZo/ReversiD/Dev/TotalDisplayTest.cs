/*
 * Sets up a development scene that shows the battle HP bars of both sides and lets them be driven
 * by hand. Start points the API settings at one server prefix, initializes the SWF camera and a
 * low frame rate, then loads the asset bundles one after another. Build is called only after the
 * last bundle has loaded. OnGUI draws two rows of buttons, one for the player and one for the
 * enemy, plus a cache-clear bar; these buttons rely on the UIs that Build creates.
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
    public class TotalDisplayTest : MonoBehaviour
    {

        void Start()
        {
            // Each subdomain is this prefix joined to a suffix, and UpdateAPIModeInstance is
            // called only after all three are set.
            var uri = "qa1-";

            ApplicationSettings.ApiSubDomain = uri + "api";
            ApplicationSettings.MatchSubDomain = uri + "match";
            ApplicationSettings.ExtSubDomain = uri + "ext";
            ApplicationSettings.UpdateAPIModeInstance();

            UniSWFUtils.Initialize("2D Camera");

            FPSManager.ChangeFPS(FPS.LOW);

            StartCoroutine(
                Routine2.Serial(
                AssetBundleUtils.Initialize(),
                AssetBundleUtils.InitializeEssentialSwf(),

                AssetBundleUtils.InitializaSWF(new string[] { "common@numbers.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "common@skill.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "common@skillIcon.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "battle@battle_effect.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "battle@battleUI_common.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "battle@enemyUI.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "battle@playerUI.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "battle@hpBar.swf" }),

                Routine2.Func(Build)
                ));
        }
        void Build()
        {
            var enemyUI = EnemyUI.Create();
            enemyUI.x = Screen.width / 2;
            // The int overload of Random.Range excludes its upper bound, so the first argument is
            // 0 to 999, set against the 1000 that follows.
            EnemyUI.Instance.Hpbar.Initialize(UnityEngine.Random.Range(0, 1000), 1000, 1000, PlayerType.OPPONENT);

            var playerUI = PlayerUI.Create();
            // The player UI sits centered on the bottom edge, while the enemy UI only has its x
            // set.
            playerUI.x = Screen.width / 2;
            playerUI.y = Screen.height;
            playerUI.Env = Env.HEAVEN;
            playerUI.Hpbar.Initialize(UnityEngine.Random.Range(0, 1000), 1000, 1000, PlayerType.PLAYER);
        }

        void OnGUI()
        {
            var button = MockGUI.GetButtonStyle(15);
            var x = Screen.width;
            var y = Screen.height;

            // Buttons are a quarter of the screen wide and 7% tall, in rows at 40% and 50% of the
            // height. On an 800×600 screen each button is 200 by 42, and the rows start at y 240
            // and y 300.
            if (GUI.Button(new Rect(0, y * 0.4f, x * 0.25f, y * 0.07f), "PLAYER", button))
            {
                PlayerUI.Instance.Hpbar.ShowDMGNum(1000);
            }

            if (GUI.Button(new Rect(x * 0.25f, y * 0.4f, x * 0.25f, y * 0.07f), "+111", button))
            {
                PlayerUI.Instance.Hpbar.ShowDMGNum(111);
            }

            if (GUI.Button(new Rect(x * 0.5f, y * 0.4f, x * 0.25f, y * 0.07f), "Out", button))
            {
                UnityUtils.StartCoroutine(UIPresentation.SlideOut(PlayerType.PLAYER, false));
            }

            if (GUI.Button(new Rect(x * 0.75f, y * 0.4f, x * 0.25f, y * 0.07f), "In", button))
            {
                UnityUtils.StartCoroutine(UIPresentation.SlideIn(PlayerType.PLAYER));
            }

            if (GUI.Button(new Rect(0, y * 0.5f, x * 0.25f, y * 0.07f), "ENEMY", button))
            {
                // Enemy buttons pass negative amounts, while player buttons pass positive ones.
                EnemyUI.Instance.Hpbar.ShowDMGNum(-1000);
            }

            if (GUI.Button(new Rect(x * 0.25f, y * 0.5f, x * 0.25f, y * 0.07f), "+111", button))
            {
                EnemyUI.Instance.Hpbar.ShowDMGNum(-111);
            }
            if (GUI.Button(new Rect(x * 0.5f, y * 0.5f, x * 0.25f, y * 0.07f), "Out", button))
            {
                UnityUtils.StartCoroutine(UIPresentation.SlideOut(PlayerType.OPPONENT, false));
            }

            if (GUI.Button(new Rect(x * 0.75f, y * 0.5f, x * 0.25f, y * 0.07f), "In", button))
            {
                UnityUtils.StartCoroutine(UIPresentation.SlideIn(PlayerType.OPPONENT));
            }

            // The last bar spans the full width from 93% of the height down to the bottom.
            // CleanCache wipes Unity's cache of downloaded asset bundles.
            if (GUI.Button(new Rect(0, y - y * 0.07f, (float)x, y * 0.07f), "Clear Cache", button))
            {
                Caching.CleanCache();
            }
        }
    }
}
