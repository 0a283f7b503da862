/*
 * Builds a skill cut-in banner that shows the skill type's frame, the skill level, and the skill's
 * name with its icon, centred horizontally at a given height. Play runs a frame-driven animation.
 * The banner shrinks from 1.2 to about 1 while fading in, holds until 1.3 s of real time have
 * passed, then fades and shrinks out. Dispose stops the animation and removes the banner.
 */
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{	
	public class SkillCutin : DisplayObjectContainer
	{		
		private readonly MovieClip mc;
		private readonly SkillNameDisplay skillName;
		private Routine2 playCoroutine;

		public SkillCutin( SkillType skillType, string skillID, int skillLv, float initY)
		{
			mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "skillCutin");
			mc.stop();
			mc.scaleX = mc.scaleY = 1.2f;
			mc.alpha = 0;
			addChild(mc);
			x = Screen.width / 2;
			y = initY;
			
			var base_ = mc.getChildByName<MovieClip>("base");
			base_.gotoAndStop(skillType.ToString().ToLower());
			var lv = NumberDisplay.Create(CommonDefinition.SkillTypeToStyle(skillType, NumberFontStyle.ITALIC), Align.LEFT);
			lv.y = 30;
			lv.Size = 58;
			lv.String = "l" + skillLv;
			// Centres the level text on the base: x is minus half its width, moved 4 further left.
			lv.x = lv.width / -2 -4;
			base_.addChild(lv);
			
			var sname = mc.getChildByName<MovieClip>("sname");
			// Once the name is built, it moves right by half the icon width, and the icon sits to
			// its left with a 15-unit gap.
			skillName = SkillDisplayFactory.CreateSkillName(skillID, 80, false, sName => {
				var icon = SkillDisplayFactory.CreateSkillIcon(skillID,74);
				sName.x += icon.width/2f;
				icon.x = sName.x - sName.width/2 -15 - icon.width;
				icon.y = -86;
				sname.addChild(icon);
			});
			sname.addChild(skillName);
		}
		
		public static SkillCutin Create(SkillType skillType, string skillID, int skillLv, float initY)
		{
			var cutIn = new SkillCutin(skillType,skillID,skillLv,initY);
			cutIn.AddToDisplayList(true, Layer.CONTENT);
			return cutIn;
		}

		/// <summary>
		/// Play cutIn
		/// </summary>
		/// <returns>Sequence.</returns>
		public IEnumerator Play()
		{
			if(playCoroutine != null) playCoroutine.Stop();
			playCoroutine = Routine2.FromEnumerator(PlayAnimation());
			return playCoroutine;
		}

		private IEnumerator PlayAnimation()
		{
			var duration = 1.3f;
			var startTime = Time.realtimeSinceStartup;
			
			float scale;
			// Each frame closes a third of the gap to scale 1. From 1.2 the first step gives about
			// 1.133, and alpha about 0.867, since alpha is 2 minus scale.
			while(mc.scaleX>1.01f) {
				mc.scaleY = scale = mc.scaleY + (1 - mc.scaleX) / 3;
				mc.scaleX = scale;
				mc.alpha = 2 - mc.scaleX;
				yield return null;
			}
			mc.alpha = 1;
			while(startTime + duration > Time.realtimeSinceStartup) {
				mc.scaleY = scale = mc.scaleY - 0.001f;
				mc.scaleX = scale;
				yield return null;
			}
			// Alpha loses a third of its value each frame until it is at most 0.1, and scale
			// tracks it: alpha 0.1 gives scale 0.55.
			while(mc.alpha>0.1f) {
				mc.alpha += (0 - mc.alpha)/3;
				mc.scaleX = mc.scaleY = 1 - (1 - mc.alpha) / 2;
				yield return null;
			}
		}
		

		
		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public IEnumerator Dispose()
		{
			if(playCoroutine != null) playCoroutine.Stop();
			if (skillName != null) skillName.Destroy();
            this.RemoveFromDisplayList();
			yield return null;
		}

	}
}
