/*
 * Shows a skill's effect label that pops in, may hold for a while, then shrinks out and removes
 * itself. The constructor picks the label's frame from the skill's group ID and leaves the label
 * hidden. Create adds it to the content layer, and PlayOneShoot returns the animation as one
 * serial routine.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
    public class SkillEffectName : DisplayObjectContainer
    {
        private readonly MovieClip mc;
        private readonly DisplayObjectContainer _container;

        public SkillEffectName(string skillID)
        {
            visible = false;

            // The clip sits in an inner container, so the tweens scale and fade the container
            // rather than this object.
            _container = new DisplayObjectContainer();
            addChild(_container);

            mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "effectDisplay");
            mc.gotoAndStop(14);
            _container.addChild(mc);

            var effectMc = mc.getChildByName<MovieClip>("base");
            effectMc.gotoAndStop(SkillUtils.ToSkillGroupID(skillID));

            // Landing on frame 1 is taken to mean the group has no frame of its own, and it is
            // logged as an error.
            if (effectMc.currentFrame == 1)
                Debug.LogError(string.Format("スキル効果テキストのフレームがない: {0}", skillID));
        }

        public static SkillEffectName Create(string skillID)
        {
            var skillEffectName = new SkillEffectName(skillID);
            skillEffectName.AddToDisplayList(layer: Layer.CONTENT);

            return skillEffectName;
        }

        public IEnumerator PlayOneShoot(float delay = 0)
        {
            // The pop-in uses easeOutBack, which overshoots past scale 1 before settling; delay
            // sets how long the label holds, and with the default of 0 the 0.7 second exit starts
            // right away.
            return Routine2.Serial(
                Tween.Create(0, 1, 0.4f, 0, Easing.easeOutBack)
                    .OnStart(() =>
                    {
                        // Set to zero before becoming visible so the label does not appear at full
                        // size for a frame.
                        _container.alpha = 0;
                        _container.scaleY = _container.scaleX = 0;
                        visible = true;
                    })
                    .OnUpdate(v =>
                    {
                        _container.alpha = v;
                        _container.scaleY = _container.scaleX = v;
                    }).ToRoutine(),
                Routine2.Wait(delay),
                Tween.Create(1, 0, 0.7f, 0, Easing.easeOutExpo)
                    .OnUpdate(v =>
                    {
                        _container.alpha = v;
                        _container.scaleY = _container.scaleX = v;
                    })
                    .OnComplete(() => this.RemoveFromDisplayList())
                    .ToRoutine()
            );
        }
    }
}
