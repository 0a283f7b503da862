/*
 * Shows a row of status icons, one per active skill instance keyed by its unique id. Each icon
 * comes from a shared skill-icon clip and is stopped on a label built from the skill group id plus
 * "_s". Adding, removing, flashing and toggling an icon's avoid overlay each update the dictionary
 * and display list at once. They each return an IEnumerator that the caller must run for the
 * animation to play. After each add or remove, every remaining icon is slid to the slot given by
 * its place in the dictionary, and any slide still pending is stopped so only the newest layout
 * runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
    public class SkillIcon_Status : DisplayObjectContainer
    {
        /// <summary>
        /// Maps a unique skill id to its icon clip. Its count is the next free slot index, and its
        /// value order decides each icon's slot.
        /// </summary>
        private Dictionary<string, MovieClip> icons = new Dictionary<string, MovieClip>();

        public SkillIcon_Status()
        {
            Clear();
        }

        public static SkillIcon_Status Create()
        {
            var c = new SkillIcon_Status();
            c.name = "statusIcons";
            return c;
        }

        public void Clear()
        {
            removeAllChildren();
            icons.Clear();
        }

        public IEnumerator AddIcon(string skillID, string skillUqId)
        {
            // 既に表示されていたなら、何もしない
            if (icons.ContainsKey(skillUqId)) return Routine2.Empty();

            string skillGroupID = SkillUtils.ToSkillGroupID(skillID);

            string label = skillGroupID + "_s";

            var icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "skillStatus");
            icon.gotoAndStop(label);
            // Landing on frame 1 after gotoAndStop is taken to mean the label does not exist. The
            // clip is then dropped without being stored or added.
            if (icon.currentFrame == 1)
            {
                Debug.LogErrorFormat("ステータスアイコンの追加に失敗: skillId:{0} label:{1}", skillID, label);
                return Routine2.Empty();
            }
            icon.name = label;
            icon.scaleX = icon.scaleY = 0.6f;
            icon.alpha = 0;
            // The avoid overlay starts fully transparent and hidden; SetPrevent fades it in later.
            var avoid = icon.getChildByName("avoid");
            avoid.alpha = 0;
            avoid.visible = false;
            // The new icon takes the slot after the current ones; for example, with two icons
            // shown it takes slot 2.
            icon.x = GetX(icons.Count);
            icons.Add(skillUqId, icon);
            addChild(icon);
            // Fade-in, flash particle and re-layout of all icons run together.
            return Routine2.Parallel(
                Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo)
                    .OnUpdate(v => { icon.alpha = v; }).ToRoutine(),
                CreateLight(icon),
                AdjustIconPosition()
            );
        }

        /// <summary>
        /// Holds the latest layout routine so that a new add or remove can stop one still running.
        /// </summary>
        private Routine2 _adjustPos;

        private Routine2 AdjustIconPosition()
        {
            if (_adjustPos != null) _adjustPos.Stop();
            // The tweens are built inside a lambda handed to Routine2.Lazy, so icon positions and
            // slot indexes are read when that lambda is invoked, not at this call.
            _adjustPos = Routine2.Lazy(() => Routine2.Parallel(
                icons.Values.Select((icn, i) => (IEnumerator)Tween.Create(icn.x, GetX(i), 0.4f, 0.3f, Easing.easeInOutExpo)
                .OnUpdate(v => { icn.x = v; })
                .ToRoutine()))
            );
            return _adjustPos;
        }
        private IEnumerator CreateLight(DisplayObject icon)
        {
            // Waits for the flash particle to load, then attaches it over the icon through the
            // overlay particle camera.
            var flash = AssetBundleUtils.LoadBattleParticle("EFFECT_ICON_FLASH", true);
            while (flash.keepWaiting) yield return null;

            var particle = UnityUtils.CreateParticle(flash.GetAsset<GameObject>());
            OverlayParticlesCamera.AddGameObject(particle, icon);
        }
        private IEnumerator CreateSmoke(DisplayObject icon)
        {
            // Follows the same load-then-attach steps as CreateLight, using the fade particle
            // shown when an icon is removed.
            var fade = AssetBundleUtils.LoadBattleParticle("EFFECT_ICON_FADE", true);
            while (fade.keepWaiting) yield return null;

            var smoke = UnityUtils.CreateParticle(fade.GetAsset<GameObject>());
            OverlayParticlesCamera.AddGameObject(smoke, icon);
        }

        public IEnumerator RemoveIcon(string skillUqId)
        {
            if (!icons.ContainsKey(skillUqId))
                return Routine2.Empty();

            var icon = icons[skillUqId];
            // The entry leaves the dictionary at once, so the same id can be added again during
            // the fade and the re-layout counts only the remaining icons. The clip itself leaves
            // the display list when its fade finishes.
            icons.Remove(skillUqId);
            return Routine2.Serial(
                Routine2.Parallel(
                    CreateSmoke(icon),
                    Tween.Create(1, 0, 1, 0, Easing.easeOutExpo)
                        .OnUpdate(v => { icon.alpha = v; })
                        .OnComplete(() => { removeChild(icon); })
                        .ToRoutine()),
                AdjustIconPosition()
            );

        }

        public IEnumerator FlashIcon(string skillUqId)
        {
            if (!icons.ContainsKey(skillUqId))
                return Routine2.Empty();
            var icon = icons[skillUqId];
            return CreateLight(icon);
        }

        public IEnumerator SetPrevent(bool isPrevent, string skillUqId)
        {
            if (!icons.ContainsKey(skillUqId)) return Routine2.Empty();
            var mv = icons[skillUqId];
            var avoidIcon = mv.getChildByName("avoid");
            // The overlay turns visible as the fade-in starts and is hidden only after the
            // fade-out ends, so it stays visible throughout either fade.
            float targetAlpha = isPrevent ? 1 : 0;

            return Tween.Create(avoidIcon.alpha, targetAlpha, 1, 0, Easing.easeOutExpo)
                .OnStart(() =>
                {
                    if (targetAlpha == 1) avoidIcon.visible = true;
                })
                .OnUpdate(v => { avoidIcon.alpha = v; })
                .OnComplete(() =>
                {
                    if (targetAlpha == 0) avoidIcon.visible = false;
                })
                .ToRoutine();
        }
        private int GetX(int index)
        {
            // Slot x is computed in global space and then converted to local: 5 plus index times
            // 120 times the parent's x scale times the 0.6 icon scale. For example, index 2 with
            // parent scale 1 gives 5 + 144 = 149. This reads parent, so the container must already
            // have one.
            float iconWidth = 5;
            iconWidth += index * 120 * parent.scaleX * 0.6f;
            Vector2 pos = new Vector2(iconWidth, 0);
            pos = globalToLocal(pos);
            return Mathf.RoundToInt(pos.x);
        }
    }
}
