/*
 * A drain display that, one second after Show starts, plays the opposing HP bar's drain effect
 * alongside the normal skill display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills
{
	public class SkillDisplay_Drain : SkillDisplay
	{
		readonly HpBar _dest_opposite;	//Hpバー演出用
		readonly int _turnCount;				//DOTがかかるターン数
		public SkillDisplay_Drain(GameObject cell, string skillID, float value, HpBar dest, HpBar dest_opposite, int turnCount, Rect? range=null)
			:base(cell, skillID, value, dest, true, range)
		{
			_dest_opposite = dest_opposite;
			_turnCount = turnCount;
		}

		public override IEnumerator Show()
		{
			return Routine.Parallel(
				Routine.Then(1.0f,
				             Routine.Parallel(
					             _dest_opposite.ShowDrainFX(_turnCount, Mathf.RoundToInt(_value_base)),
					             base.Show()
				             )));
		}
	}
}
