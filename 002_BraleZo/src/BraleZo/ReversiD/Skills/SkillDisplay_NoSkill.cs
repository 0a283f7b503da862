/*
 * A display used when there is no skill: each of its coroutines yields once and ends, and the only
 * thing it passes on is protection, which goes to the wrapped attack display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;
using Views = BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Skills
{
	public class SkillDisplay_NoSkill : Views.Display, IHpBarEffector, ISkillDisplay, Views.IDisplay
	{
		/// <summary>
		/// No game object is passed to the base display; dmgDisp must be non-null, since
		/// AddProtection calls into it.
		/// </summary>
		public SkillDisplay_NoSkill(ATKDisplay dmgDisp): base(null)
		{
			DMGDisp = dmgDisp;
			EnhanceExpressions = Routine2.Empty();
		}

		public IEnumerator PoisonToHeal()
		{
			yield return null;
		}

		public IEnumerator HealToPoison()
		{
			yield return null;
		}
		
		/// <summary>
		/// Nothing here sets it, so it stays false and no on-board effect is reported.
		/// </summary>
		public bool HasOnBoardEffect { get; protected set; }
		public ATKDisplay  DMGDisp { get; private set; }

		public IEnumerator DrainToPoison ()
		{
			yield return null;
		}

		public override IEnumerator Hide()
		{
			yield return null;
		}

		public IEnumerator FxOnBoard(IEnumerator callback)
		{
			yield return null;
		}

		public void AddProtection(float protection)
		{
			DMGDisp.AddProtection(protection);
		}

		public IEnumerator GoToHPBar(int turnCount, float delay=0.0f, int count=0)
		{
			yield return null;
		}

		public void AddEnhance(float enhance)
		{
			//デフォルト処理
		}

		public IEnumerator EnhanceExpressions { get; private set; }
	}
}
