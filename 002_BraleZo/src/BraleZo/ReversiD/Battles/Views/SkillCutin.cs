/*
 * Shows a skill cut-in banner: a movie clip tinted by skill type, with a level number and the
 * skill's name-and-icon display, centred horizontally on screen. Create works out the skill type
 * from the ID, builds the banner and puts it on the content layer. Play runs the zoom-in, hold and
 * fade-out animation as a routine that can be restarted. Dispose stops that routine, destroys the
 * name display and removes the banner.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;

namespace BraleZo.ReversiD.Battles.Views
{
    public class SkillCutin : SkillNameDisplay
    {
        private readonly MovieClip mc;
        private readonly SkillNameDisplay skillName;
        private Routine2 playCoroutine;

        public SkillCutin(SkillType skillType, string skillID, int skillLv, float initY) : base(skillID)
        {
            mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "skillCutin");
            mc.stop();
            // Starts enlarged and transparent because PlayAnimation's first loop eases the scale
            // from 1.2 down to about 1 while raising alpha; if the scale started at 1, that phase
            // would be skipped.
            mc.scaleY = mc.scaleX = 1.2f;
            mc.alpha = 0;
            addChild(mc);

            // Screen.width is an int, so this is integer division and the banner is centred to the
            // whole pixel, e.g. a width of 1081 gives x = 540.
            x = Screen.width / 2;
            y = initY;

            var frameMc = mc.getChildByName<MovieClip>("frame_base");
            // Tints the frame part of the clip by skill type, using GetFrameColor.
            frameMc.colorTransform = GetFrameColor(skillType);

            //レベルテキスト
            var levelText = BitmapFontDisplay.Create(skillType.SkillTypeToStyle(NumberFontStyle.ITALIC), Align.LEFT);
            levelText.y = 33 + frameMc.y;
            levelText.Size = 58;
            levelText.String = "l" + skillLv;
            // Centres the level text on the clip's origin, then shifts it 4 units left.
            levelText.x = levelText.width / -2 - 4;
            mc.addChild(levelText);

            skillName = SkillDisplayFactory.CreateSkillNameAndIcon(skillID, SkillNameDisplayStyle.CUTIN);
            skillName.x = 0;
            skillName.y = -58;
            mc.addChild(skillName);
        }

        private static readonly Color BLUE_FRAME = new Color(0.32941177f, 0.45490196f, 0.92156863f, 1);
        private static readonly Color GREEN_FRAME = new Color(0.53333336f, 0.9529412f, 0.3254902f, 1);
        private static readonly Color LIGHTBLUE_FRAME = new Color(0.38039216f, 0.8352941f, 0.8627451f, 1);
        private static readonly Color PINKPURPLE_FRAME = new Color(0.9137255f, 0.29411766f, 0.9529412f, 1);
        private static readonly Color PURPLE_FRAME = new Color(0.46666667f, 0.32941177f, 0.85882354f, 1);
        private static readonly Color RED_FRAME = new Color(1, 0.20392157f, 0.0627451f, 1);
        private static readonly Color YELLOW_FRAME = new Color(1, 0.8352941f, 0.07450981f, 1);

        public static SkillCutin Create(string skillID, int skillLv, float initY)
        {
            var skillType = skillID.SkillIdToSkillType();
            var skillCutin = new SkillCutin(skillType, skillID, skillLv, initY);
            skillCutin.AddToDisplayList(layer: Layer.CONTENT);
            return skillCutin;
        }

        /// <summary>
        /// Several skill types share a tint, and any type not listed falls back to Color.white.
        /// </summary>
        private Color GetFrameColor(SkillType skillType)
        {
            switch (skillType)
            {
                case SkillType.DEBUFF:
                    return BLUE_FRAME;
                case SkillType.BUFF:
                case SkillType.PARAM_CHANGE:
                case SkillType.EXPAND_HP:
                case SkillType.PENETRATE:
                case SkillType.CURSE_BUFF:
                    return YELLOW_FRAME;
                case SkillType.PROTECTION:
                    return LIGHTBLUE_FRAME;
                case SkillType.COUNTER:
                case SkillType.DAMAGE:
                case SkillType.CURSE_DAMAGE:
                    return PURPLE_FRAME;
                case SkillType.HEAL:
                case SkillType.DRAIN:
                    return GREEN_FRAME;
                case SkillType.POISON:
                    return PINKPURPLE_FRAME;
                case SkillType.AVOID:
                case SkillType.LOCK_BS:
                case SkillType.CELL_MODIFY:
                case SkillType.UNDEAD:
                case SkillType.SUMMON:
                case SkillType.CONFUSION:
                case SkillType.CURSE:
                    return RED_FRAME;
                default:
                    return Color.white;
            }
        }

        public IEnumerator Play()
        {
            // Stopping the earlier routine keeps two animations from driving the same clip at once
            // when Play is called again.
            if (playCoroutine != null)
                playCoroutine.Stop();

            playCoroutine = Routine2.FromEnumerator(PlayAnimation());
            return playCoroutine;
        }

        IEnumerator PlayAnimation()
        {
            // The duration is counted in real time from the start of the first phase, so the hold
            // phase fills whatever is left of 1.3 seconds and is not affected by Time.timeScale.
            var duration = 1.3f;
            var startTime = Time.realtimeSinceStartup;

            //拡大している間
            while (mc.scaleX > 1.01f)
            {
                // Each frame closes a third of the gap to 1 and sets alpha to 2 minus the scale:
                // 1.2 becomes 1.133 (alpha 0.867), then 1.089, and so on, reaching about 1.008
                // after 8 frames, which ends the loop.
                mc.scaleY = mc.scaleX = mc.scaleY + (1 - mc.scaleX) / 3;
                mc.alpha = 2 - mc.scaleX;
                yield return null;
            }

            // The loop stops with alpha just under 1, so it is set to fully opaque here.
            mc.alpha = 1;

            //アニメーションおわり
            while (startTime + duration > Time.realtimeSinceStartup)
            {
                // The scale shrinks by 0.001 each frame while the banner holds.
                mc.scaleY = mc.scaleX = mc.scaleY - 0.001f;
                yield return null;
            }

            //透明になる
            while (mc.alpha > 0.1f)
            {
                // Alpha loses a third of its value each frame and the scale follows it, so alpha 1
                // gives scale 1 and alpha 0.1 gives 0.55, and the banner shrinks as it fades.
                mc.alpha = mc.alpha + (0 - mc.alpha) / 3;
                mc.scaleY = mc.scaleX = 1 - (1 - mc.alpha) / 2;
                yield return null;
            }
        }

        public IEnumerator Dispose()
        {
            if (playCoroutine != null)
                playCoroutine.Stop();

            if (skillName != null)
                skillName.Destroy();

            this.RemoveFromDisplayList();
            // The single yield lets callers use Dispose as a coroutine step; the cleanup above
            // runs on the first MoveNext, not when Dispose is called.
            yield return null;
        }

        public void TestDisplay()
        {
            // Puts the clip straight into its settled, fully visible state with no animation.
            mc.scaleY = mc.scaleX = 1;
            mc.alpha = 1;
            mc.visible = true;
        }
    }
}
