/*
 * Test harness for damage displays on top of enemy and player UIs. Start initializes the SWF
 * helper, lowers the frame rate, updates the subdomain string and runs bundle and SWF loading as
 * one serial routine, ending in Build. Build places both UIs and gives each HP bar a random
 * current value out of 1000. OnGUI draws rows of buttons that all work on the single display held
 * in dmgDisp. The attack button destroys the old display and creates an ATKDisplay. The skill
 * buttons create a SkillDisplay only when there is no display yet. The remaining buttons animate,
 * modify, move, hide or dispose the current display.
 */
using System;
using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.AssetBundles;

using pumpkin.display;

namespace BraleZo.ReversiD.Dev
{
	public class AktDisplayTest : MonoBehaviour
	{
		/// <summary>
		/// This is the one display that every button shares. It is null before the first create and
		/// after DisposeDisp.
		/// </summary>
		DamageDisplay dmgDisp;

		// Use this for initialization
		void Start ()
		{
			UniSWFUtils.Initialize();
            FPSManager.ChangeFPS (FPS.LOW);
            ApplicationSettings.UpdateSubDomainString ();
			StartCoroutine (Routine2.Serial (
				AssetBundleUtils.Initialize (),
				AssetBundleUtils.InitializeEssentialSwf (),
				AssetBundleUtils.InitializaSWF ("common@numbers.swf"),
				AssetBundleUtils.InitializaSWF ("common@skill.swf"),
				AssetBundleUtils.InitializaSWF ("common@skillIcon.swf"),
				AssetBundleUtils.InitializaSWF ("battle@battle_effect.swf"),
				AssetBundleUtils.InitializaSWF ("battle@battleUI_common.swf"),
				AssetBundleUtils.InitializaSWF ("battle@enemyUI_b.swf"),
				AssetBundleUtils.InitializaSWF ("battle@playerUI.swf"),
				AssetBundleUtils.InitializaSWF ("battle@hpBar.swf"),
				Routine2.Func (Build)));
		}

		void Build ()
		{
			// Enemy
            EnemyUI.Create().x = Screen.width / 2;
            // The int overload of Random.Range excludes its maximum, so the current HP is 0 to 999
            // against a maximum of 1000.
            EnemyUI.Instance.Hpbar.Initialize (UnityEngine.Random.Range(0,1000), 1000, 1000, PlayerType.OPPONENT);
			// Player
            var ply = PlayerUI.Create();
            ply.x = Screen.width / 2;
            ply.y = Screen.height;
            ply.Env = Env.HEAVEN;
            ply.Hpbar.Initialize (UnityEngine.Random.Range(0,1000), 1000, 1000, PlayerType.PLAYER);
		}

		void OnGUI ()
		{
			var style = MockGUI.GetButtonStyle (15);
			var w = Screen.width;
			var h = Screen.height;
			// The rows start at 0.4, 0.47, 0.54, 0.61 and 0.68 of the screen height and are each
			// 0.07 high, so they stack with no gaps.
			if (GUI.Button (new Rect (0, h * 0.4f, w * 0.5f, h * 0.07f), "通常攻撃", style))
			{
				// The previous display is destroyed before the new one replaces it in dmgDisp.
				// Otherwise the old one would stay on screen with no reference left to it.
				DisposeDisp();
                CreateATKDisp (false);
                StartCoroutine (dmgDisp.Show ());
			}
			if (GUI.Button (new Rect (w * 0.5f, h * 0.4f, w * 0.5f, h * 0.07f), "バフ", style))
			{
				if (dmgDisp == null)
				{
					Debug.LogError ("最初に「通常攻撃」");
					return;
				}
				// The buff only applies to an ATKDisplay. When the current display is a
				// SkillDisplay, the click does nothing.
				var atk = dmgDisp as ATKDisplay;
				if (atk == null)
					return;
				// The effect text and the 1.2 bonus multiplier run together, alongside a
				// Then(0.5f, …) routine that wraps Calc.
				StartCoroutine (Routine2.Parallel (
					Routine2.Parallel (
						atk.ShowSkillEffectText ("IHP_SC1_1"),
						atk.AddMultiple (ExpressionType.BONUS, 1.2f)
					),
					Routine2.Then (0.5f,
						atk.Calc ()
				)));
			}
			if (GUI.Button (new Rect (0, h * 0.47f, w / 2, h * 0.07f), "スキル", style))
			{
				// If a display already exists, CreateSkillDisp returns without doing anything, so
				// this click replays Show on whichever display is current.
				CreateSkillDisp ("DMG_SC1_1");
				StartCoroutine (dmgDisp.Show ());
			}
			if (GUI.Button (new Rect (w / 2, h * 0.47f, w / 2, h * 0.07f), "スキル（ラベルのみ）", style))
			{
				CreateSkillDisp ("DMG_SC1_1", false);
				StartCoroutine (dmgDisp.Show ());
			}
			if (GUI.Button (new Rect (0, h * 0.54f, w * 0.33f, h * 0.07f), "x 0.8", style))
			{
				// The penalty multiplier is taken from the PENALTY expression, while the two
				// buttons after this one use the BONUS expression.
				StartCoroutine (dmgDisp.GetExpression (ExpressionType.PENALTY).Multiple (0.8f, true));
			}
			if (GUI.Button (new Rect (w * 0.33f, h * 0.54f, w * 0.33f, h * 0.07f), "x 1.2", style))
			{
				StartCoroutine (dmgDisp.GetExpression (ExpressionType.BONUS).Multiple (1.2f, true));
			}
			if (GUI.Button (new Rect (w * 0.66f, h * 0.54f, w * 0.33f, h * 0.07f), "+ 1", style))
			{
				StartCoroutine (dmgDisp.GetExpression (ExpressionType.BONUS).Increment (true));
			}
			if (GUI.Button (new Rect (0f, h * 0.61f, w * 0.5f, h * 0.07f), "スキル効果", style))
			{
				if (dmgDisp == null)
					return;
				var atk = dmgDisp as ATKDisplay;
				if (atk == null)
					return;
				StartCoroutine (atk.ShowSkillEffectText("DMG_SC1_1"));
			}
			if (GUI.Button (new Rect (w * 0.5f, h * 0.61f, w * 0.5f, h * 0.07f), "Calc", style))
			{
				if (dmgDisp == null)
					return;
				StartCoroutine (dmgDisp.Calc ());
			}
			if (GUI.Button (new Rect (0f, h * 0.68f, w * 0.5f, h * 0.07f), "To HPBar", style))
			{
				if (dmgDisp == null)
					return;
				StartCoroutine (dmgDisp.GoToHPBar (0, 0));
			}
			if (GUI.Button (new Rect (w * 0.5f, h * 0.68f, w * 0.25f, h * 0.07f), "Hide", style))
			{
				if (dmgDisp == null)
					return;
				StartCoroutine (dmgDisp.Hide ());
			}
			if (GUI.Button (new Rect (w * 0.75f, h * 0.68f, w * 0.25f, h * 0.07f), "Dispose", style))
			{
				DisposeDisp ();
			}
		}
		/// <summary>
		/// A skill display gets a value of 1000, or 0 when hasValue is false (the label-only
		/// button). Its area runs from the enemy guide range's y down to the bottom of the screen.
		/// For example, with a screen height of 1000 and a guide y of 300, the rect is y 300 with
		/// height 700. Every new display also gets a protection of 200, and the returned index is
		/// not used.
		/// </summary>
		void CreateSkillDisp (string skillID, bool hasValue = true)
		{
			if (dmgDisp != null)
				return;
			var value = hasValue ? 1000 : 0;
			var obj = PlayerUI.Instance.Hpbar;

			// The display is anchored to the scene object named "cell".
			var go = GameObject.Find ("cell");
			var rect = new Rect (0, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);
			dmgDisp = new SkillDisplay (go, skillID, value, obj, false, rect);
            int idx;
            dmgDisp.AddProtection (200, out idx);
		}
        void CreateATKDisp (bool withLabel)
        {
            var obj = PlayerUI.Instance.Hpbar;
            var rect = new Rect(0, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);
            // In this file CreateATKDisp is only called with false, so AddLabel never runs.
            dmgDisp = new ATKDisplay(1000, SkillType.BUFF, obj, false, rect);
            int idx;
            dmgDisp.AddProtection(200, out idx);
            if (withLabel)
            {
                (dmgDisp as ATKDisplay).AddLabel(SkillType.EXPAND_HP);
            }
        }
        /// <summary>
        /// Setting dmgDisp to null lets the skill buttons create a new display. It also makes the
        /// buttons that check for null return early.
        /// </summary>
        void DisposeDisp ()
        {
            if (dmgDisp == null)
                return;
            dmgDisp.Destroy ();
            dmgDisp = null;
        }
    }
}
