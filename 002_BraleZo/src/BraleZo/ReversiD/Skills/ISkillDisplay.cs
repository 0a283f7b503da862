/*
 * A display that also affects HP bars. It has coroutines for board effects and for poison, heal
 * and drain transitions, and takes protection and enhance values whose expressions run as a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Skills
{
	public interface ISkillDisplay : IDisplay, IHpBarEffector
	{
		// ボード上のエフェクト再生終了を待つ
		bool HasOnBoardEffect{ get; }
		IEnumerator FxOnBoard( IEnumerator callback );
		
		// エフェクト表現遷移
		IEnumerator PoisonToHeal();
		IEnumerator HealToPoison();
		IEnumerator DrainToPoison();

		// エフェクト終了を待つ (アビリティ上昇)
		void AddProtection( float protection );
		void AddEnhance( float enhance );
		IEnumerator EnhanceExpressions { get; }
	}
}
