/*
 * Shows a skill's effect text as a label that pops in and out on the content layer. The movie clip
 * sits inside an inner container, so the animation scales and fades the container rather than the
 * clip. The object stays hidden until PlayOneShoot's first tween starts, and removes itself from
 * the display list when the last tween ends.
 */
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
    public class SkillEffectName : DisplayObjectContainer
	{
		private readonly MovieClip mc;
        private readonly DisplayObjectContainer _container;

		public SkillEffectName(string skillID)
		{
            visible = false;

			_container = new DisplayObjectContainer();
			addChild(_container);

            mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "effectDisplay");
            mc.gotoAndStop(14);
            _container.addChild(mc);
            MovieClip effectName = mc.getChildByName<MovieClip>("base");
            effectName.gotoAndStop(SkillUtils.ToSkillGroupID(skillID));
			// Frame 1 after the jump is taken to mean the skill group has no labelled frame; the
			// case is only logged.
			if(effectName.currentFrame == 1) {
                Debug.LogError(string.Format("スキル効果テキストのフレームがない: {0}", skillID));
			}
		}
		

		public static SkillEffectName Create(string skillID)
		{
			var effectName = new SkillEffectName(skillID);
            effectName.AddToDisplayList(true, Layer.CONTENT);
			return effectName;
		}

        public IEnumerator PlayOneShoot(float delay = 0.0f)
        {
            // Runs in order: grow and fade in over 0.4 s with an overshoot ease, wait delay
            // seconds, then shrink and fade out over 0.7 s.
            return Routine2.Serial(
                Tween.Create(0, 1, 0.4f, 0.0f, Easing.easeOutBack)
                    .OnStart(()=> {
                        _container.alpha = 0;
                        _container.scaleX = _container.scaleY = 0;
                        visible = true;
                    })
                    .OnUpdate(v=> {
                        _container.alpha = v;
                        _container.scaleX = _container.scaleY = v;
                    })
                    .ToRoutine(),
                Routine2.Wait(delay),
                Tween.Create(1,0,0.7f, 0.0f, Easing.easeOutExpo)
                    .OnUpdate(v=> {
                        _container.alpha = v;
                        _container.scaleX = _container.scaleY = v;
                    })
                    .OnComplete(()=> this.RemoveFromDisplayList())
                    .ToRoutine()
            );
        }

	}
}
