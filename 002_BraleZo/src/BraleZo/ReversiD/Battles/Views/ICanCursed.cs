/*
 * Curse coroutine taking a damage value and an amount, plus the CurseDisplay it works with.
 */
using System.Collections;

namespace BraleZo.ReversiD.Battles.Views {
	public interface ICanCursed {

		IEnumerator Curse(int curseDamage, int curseAmount);

		CurseDisplay CurseDisplay { get; }
	}
}
