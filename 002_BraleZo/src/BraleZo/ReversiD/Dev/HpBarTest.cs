/*
 * Sets up a battle HP-bar test scene and drives it with on-screen buttons. Start runs as a
 * coroutine: it waits for the base Setup, loads SWF bundles one after another, then Build places
 * an enemy UI and a player UI and initializes both HP bars. OnGUI draws rows of buttons that start
 * coroutines on PlayerUI.Instance and EnemyUI.Instance, so those instances must already exist,
 * which only happens once Build has run. The last button creates two ATKDisplay objects and plays
 * a scripted protection sequence, hiding the buttons while it runs through the shared showUI flag.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Dev
{
    public class HpBarTest : TestSceneBase
    {
        /// <summary>
        /// Declared as the base DamageDisplay but set only by CreateATKDisp, always to an
        /// ATKDisplay, which is why the label call casts it.
        /// </summary>
        private Battles.Views.DamageDisplay dmgDisp;
        private Battles.Views.DamageDisplay dmgDisp2;
        /// <summary>
        /// When false, OnGUI returns before drawing anything; the protection demo clears it at the
        /// start of its sequence and sets it again at the end.
        /// </summary>
        private bool showUI = true;
        public int Offset;
        public float Delay;
        public float Wait;
        public float Duration;
        /// <summary>
        /// Set in Start to the running component, so the last instance to start is the one stored.
        /// </summary>
        public static HpBarTest Instance;

        IEnumerator Start()
        {
            Instance = this;

            // Each yield waits for the previous step to finish, so the bundles load strictly in
            // sequence and Build runs only after all of them.
            yield return this.Setup();
            yield return LinkageSWF.LoadSwf(LinkageSWF.COMMON_ICON);
            yield return LinkageSWF.LoadSwf(LinkageSWF.COMMON_NUMBER);
            yield return LinkageSWF.LoadSwf(LinkageSWF.COMMON_SKILL_ICON);
            yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_PLAYER_UI);
            yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_ENEMY_UI);
            yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_COMMON);
            yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_UI);
            yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_HP_BAR);
            yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_EFFECT);

            Build();
        }

        void Build()
        {
            // The enemy UI is only centered horizontally; the player UI below is also centered,
            // placed at y = Screen.height and given the HEAVEN environment.
            EnemyUI.Create().x = Screen.width / 2;
            // Both HP bars get the same three values and differ only in PlayerType, so effects on
            // the two bars can be compared side by side.
            EnemyUI.Instance.Hpbar.Initialize (8000, 10000, 10000, PlayerType.OPPONENT, null);

            var ui = PlayerUI.Create ();
            ui.x = Screen.width / 2;
            ui.y = Screen.height;
            ui.Env = Env.HEAVEN;
            ui.Hpbar.Initialize (8000, 10000, 10000, PlayerType.PLAYER, null);

            // Started without being waited on, so Build returns before the pool has finished
            // initializing.
            StartCoroutine(BattleObjectPool.Initialize(1));
        }

        void CreateATKDisp(bool withLabel)
        {
            var hpbar = PlayerUI.Instance.Hpbar;
            // The area spans the full width, from the enemy guide range's y down to the screen
            // height; with a 1920-pixel-high screen and GuideRange.y of 400 it is Rect(0, 400,
            // width, 1520).
            var range = new Rect (0, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);

            // Both displays share the player HP bar and the same range, and both get the same 0.8
            // protection; only the first can get a label.
            this.dmgDisp = new ATKDisplay (1000, SkillType.BUFF, hpbar, false, range);
            this.dmgDisp.AddProtection (0.8f);

            // AddLabel is reached through a cast because the field is declared as DamageDisplay.
            if (withLabel) {
                ((ATKDisplay)this.dmgDisp).AddLabel (SkillType.EXPAND_HP);
            }

            this.dmgDisp2 = new ATKDisplay (1000, SkillType.BUFF, hpbar, false, range);
            this.dmgDisp2.AddProtection (0.8f);
        }

        void DisposeDisp()
        {
            // Returns early when no display exists, so calling it before the first demo does
            // nothing.
            if (this.dmgDisp == null) {
                return;
            }

            this.dmgDisp.Destroy ();
            // Clearing the field after Destroy makes a second call return early instead of
            // destroying the same display twice.
            this.dmgDisp = null;
        }

        void OnGUI()
        {
            if (!showUI) {
                return;
            }

            GUIStyle buttonStyle = MockGUI.GetButtonStyle(30);
            GUIStyle buttonLabelStyle = MockGUI.GetButtonStyle(20);

            var w = Screen.width;
            var h = Screen.height;

            // Screen.width is an int, so w / 5 and w / 3 are integer divisions done before the
            // float conversion: a 1082-pixel-wide screen gives 216 and 360, leaving the remainder
            // unused at the right edge.
            float width = w / 5;
            float width3 = w / 3;
            float buttonHeight = h * 0.07f;
            // The first row starts at 30% of the screen height and each later row adds
            // buttonHeight (7%), so the six rows end at 72%.
            float lastButtonY = h * 0.3f;

            // Each button in this row applies one SkillDamageType to both bars with the same
            // amounts, handed together to Routine2.Parallel.
            if (GUI.Button(new Rect(0, lastButtonY, width, buttonHeight), "ヒール", buttonStyle)) {
                StartCoroutine(Routine2.Parallel(
                    PlayerUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.HEAL, -1),
                    EnemyUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.HEAL, -1)
                ));
            }
            if (GUI.Button(new Rect(width, lastButtonY, width, buttonHeight), "がまん", buttonStyle)) {
                StartCoroutine(Routine2.Parallel(
                    PlayerUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.KEEP_LIFE, -1),
                    EnemyUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.KEEP_LIFE, -1)
                ));
            }
            if (GUI.Button(new Rect(width * 2, lastButtonY, width, buttonHeight), "毒", buttonStyle)) {
                StartCoroutine(Routine2.Parallel(
                    PlayerUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.POISON, -1),
                    EnemyUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.POISON, -1)
                ));
            }
            // Unlike the rest of the row, this button damages only the player bar and plays the
            // drain effect on the enemy bar.
            if (GUI.Button(new Rect(width * 3, lastButtonY, width, buttonHeight), "ドレイン", buttonStyle)) {
                StartCoroutine(Routine2.Parallel(
                    PlayerUI.Instance.Hpbar.Damaged(null, 1000, 1, SkillDamageType.DRAIN, -1),
                    EnemyUI.Instance.Hpbar.ShowDrainFX(1000)
                ));
            }
            if (GUI.Button(new Rect(width * 4, lastButtonY, width, buttonHeight), "代償", buttonStyle)) {
                StartCoroutine(Routine2.Parallel(
                    PlayerUI.Instance.Hpbar.ShowSacrificeFX(1000),
                    EnemyUI.Instance.Hpbar.ShowSacrificeFX(1000)
                ));
            }

            lastButtonY += buttonHeight;

            if (GUI.Button(new Rect(0, lastButtonY, w, buttonHeight), "防御・カウンターリセット", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.RemoveProtection());
            }

            lastButtonY += buttonHeight;

            if (GUI.Button(new Rect(0, lastButtonY, width3, buttonHeight), "ATK防御", buttonLabelStyle)) {
                // The first argument picks ATK, SKILL or BOTH; the second is false in this row and
                // true in the counter row below.
                StartCoroutine(PlayerUI.Instance.Hpbar.AddProtection(ProtectionType.ATK, false));
            }
            if (GUI.Button(new Rect(width3, lastButtonY, width3, buttonHeight), "SKILL防御", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.AddProtection(ProtectionType.SKILL, false));
            }
            if (GUI.Button(new Rect(width3 * 2, lastButtonY, width3, buttonHeight), "BOTH防御", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.AddProtection(ProtectionType.BOTH, false));
            }

            lastButtonY += buttonHeight;

            if (GUI.Button(new Rect(0, lastButtonY, width3, buttonHeight), "ATKカウンター", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.AddProtection(ProtectionType.ATK, true));
            }
            if (GUI.Button(new Rect(width3, lastButtonY, width3, buttonHeight), "SKILLカウンター", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.AddProtection(ProtectionType.SKILL, true));
            }
            if (GUI.Button(new Rect(width3 * 2, lastButtonY, width3, buttonHeight), "BOTHカウンター", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.AddProtection(ProtectionType.BOTH, true));
            }

            lastButtonY += buttonHeight;

            if (GUI.Button(new Rect(0, lastButtonY, w, buttonHeight), "エフェクトクリア", buttonLabelStyle)) {
                StartCoroutine(PlayerUI.Instance.Hpbar.RemoveProtection());
            }

            lastButtonY += buttonHeight;
            if (GUI.Button(new Rect(0, lastButtonY, w, buttonHeight), "防御演出", buttonLabelStyle)) {
                // Destroys the display held in dmgDisp from a previous run before CreateATKDisp
                // replaces both fields.
                DisposeDisp();

                CreateATKDisp(false);


                // Both bars jump to 5000 without animation so every run starts from the same
                // value.
                PlayerUI.Instance.Hpbar.Update_WithoutAnim(5000);
                EnemyUI.Instance.Hpbar.Update_WithoutAnim(5000);

                // Steps run in order: hide the buttons, show both displays, add ATK protection to
                // the player bar then the enemy bar, wait 1 second, move both displays to the HP
                // bar, wait 3 seconds, then show the buttons again; hiding first means OnGUI
                // returns early, so this button cannot start a second run mid-sequence.
                StartCoroutine (Routine2.Serial (
                    Routine2.Func (() => this.showUI = false),

                    Routine2.Parallel (
                        dmgDisp.Show (),
                        dmgDisp2.Show ()
                    ),

                    PlayerUI.Instance.Hpbar.AddProtection (ProtectionType.ATK, false),
                    EnemyUI.Instance.Hpbar.AddProtection (ProtectionType.ATK, false),

                    Routine2.Wait (1.0f),

                    Routine2.Parallel (
                        dmgDisp.GoToHPBar (0f, 0),
                        dmgDisp2.GoToHPBar (0f, 0)
                    ),

                    Routine2.Wait (3.0f),

                    Routine2.Func (() => this.showUI = true)
                ));
            }
        }
    }
}
