/*
 * Skill icons, with or without a level, placed on screen over a guide GameObject's projected world
 * position. Each icon made by Create goes into a static list, so HideAll and ShowAll can act on
 * every active icon at once, and only Destroy takes an icon out of that list. Create records the
 * icon's starting scale and hides it. Activate marks it active and positions it, and Hide, Show,
 * Recovery and Reset change its visibility.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public class SkillIconLv : DisplayObjectContainer
    {
        private readonly GameObject guide;

        public SkillIconLv(GameObject guide, string skillID, int lv)
        {
            this.guide = guide;

            var container = SkillDisplayFactory.CreateSkillIconAndLv(skillID, lv, 9999, 38, 45);
            container.name = string.Format("icon_{0}_{1}", skillID, lv);
            // Offsets by half the size so the icon is centred on this object's position, which
            // AdjustPosition sets.
            container.x = -container.width / 2;
            container.y = -container.height / 2;

            addChild(container);
        }

        public SkillIconLv(GameObject guide, string skillID)
        {
            this.guide = guide;

            var container = SkillDisplayFactory.CreateSkillIcon(skillID, 49);
            container.name = string.Format("icon_{0}", skillID);
            container.x = -container.width / 2;
            container.y = -container.height / 2;

            addChild(container);
        }

        private static readonly List<SkillIconLv> allIcons = new List<SkillIconLv>();

        public static SkillIconLv Create(GameObject guide, string skillID, int lv)
        {
            // The "AVOID" skill gets the icon-only form, and lv is ignored for it.
            var icon = skillID == "AVOID" ? new SkillIconLv(guide, skillID) : new SkillIconLv(guide, skillID, lv);

            AddToDisplayList(icon);
            icon.Initialize();
            allIcons.Add(icon);

            return icon;
        }

        private static void AddToDisplayList(DisplayObject skillIcon)
        {
            // An icon that is already on a stage is left alone, so repeated calls from Show,
            // ShowAll and Recovery do not add it twice.
            if (skillIcon.stage != null)
                return;

            skillIcon.AddToDisplayList(layer: Layer.BACKGROUND);
        }

        public static IEnumerator HideAll()
        {
            return Routine2.Func(() =>
            {
                // Only active icons are hidden; the filtered result is made into a list so that
                // List.ForEach can be used.
                allIcons.Where(icon => icon.IsActive).ToList().ForEach(icon => icon.Hide());
            });
        }

        public static IEnumerator ShowAll()
        {
            return Routine2.Lazy(() =>
            {
                // If any active icon is not fully opaque, every active icon tweens from its
                // current alpha to 1 over one second, re-positioning and re-adding itself when it
                // starts; otherwise an empty routine is returned.
                if (allIcons.Any(icon => icon.IsActive && icon.alpha != 1))
                    return Routine2.Parallel(allIcons.Where(icon => icon.IsActive)
                        .Select(icon => Routine.Tween(Tween.Create(icon.alpha, 1, 1, 0, Easing.easeInOutExpo)
                            .OnStart(() =>
                            {
                                icon.AdjustPosition();
                                AddToDisplayList(icon);
                                icon.visible = true;
                            })
                            .OnUpdate((v) => icon.alpha = v))).ToArray());

                return Routine2.Empty();
            });
        }

        public float InitialScale { get; private set; }
        public bool IsActive { get; private set; }

        public void Initialize()
        {
            // InitialScale has to be captured here before Reset runs, because ResetScale uses it
            // and it stays 0 until then.
            InitialScale = scaleX;
            Reset();
        }

        public void Activate()
        {
            IsActive = true;
            AdjustPosition();
        }

        public void DeActivate()
        {
            IsActive = false;
        }

        public void Hide()
        {
            this.RemoveFromDisplayList();
            alpha = 0;
            visible = false;
        }

        public IEnumerator Show()
        {
            // Fades in from 0 every time, whatever the current alpha is.
            return Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                .OnStart(() =>
                {
                    AddToDisplayList(this);
                    visible = true;
                })
                .OnUpdate(v => alpha = v)
                .ToRoutine();
        }

        public void Recovery()
        {
            alpha = 1;
            AddToDisplayList(this);
            visible = true;
            Activate();
        }

        public void Reset()
        {
            Hide();
            ResetScale();
            // Reset leaves the icon hidden, back at its initial scale and inactive, so HideAll and
            // ShowAll skip it until Activate or Recovery is called.
            IsActive = false;
        }

        public void ResetScale()
        {
            var scale = InitialScale;
            scaleY = scaleX = scale;
        }

        public void Destroy()
        {
            this.RemoveFromDisplayList();
            // Until an icon is removed here, the static list keeps it, and HideAll and ShowAll can
            // still reach it.
            allIcons.Remove(this);
        }

        public void AdjustPosition()
        {
            // The guide's current world position is projected to screen coordinates each time this
            // runs, so the icon follows the guide only when this method is called again.
            var position = UnityUtils.WorldToScreen(guide.transform.position);
            x = position.x;
            y = position.y;
        }
    }
}
