/*
 * Contract for a backstage piece. It adds character, card and primary skill IDs and a tribe to the
 * prevent, confuse and curse contracts. Most visual steps return IEnumerator so callers can run
 * them as coroutines and wait for them to finish.
 */
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// バックステージを構成する駒のインタフェース
	/// </summary>
	public interface IBackStagePiece : ICanPrevent, ICanConfuse, ICanCursed {
		string CharaID { get; }
		string CardUqId { get; }
		string SkillUqId_Primary { get;}
		Tribe Tribe { get; }

		IEnumerator Select();
		IEnumerator UnSelect();

		/// <summary>
		/// 駒のサムネイルを構築
		/// </summary>
		IEnumerator BuildTumbnail();

		/// <summary>
		/// 駒を表示する
		/// </summary>
		IEnumerator Show(float delay, bool reqPopupAnim, bool withSE);

		/// <summary>
		/// ShowAura and HideAura are plain calls, so they are not awaited the way the coroutine
		/// members are.
		/// </summary>
		void ShowAura();

		void HideAura();

		IEnumerator Win();

		IEnumerator Lose();

		/// <summary>
		/// Attaches a SkillNameDisplay to the piece's aura.
		/// </summary>
		void AddAuraNameDisplay(SkillNameDisplay disp);

		void Destroy();
	}

}
