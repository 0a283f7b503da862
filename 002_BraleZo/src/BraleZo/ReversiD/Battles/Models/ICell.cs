using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models {
	/// <summary>
	/// A cell is itself an ILocation and also exposes a separate Location property, documented as
	/// its coordinates.
	/// </summary>
	public interface ICell : ILocation {
		/// <summary>
		/// 座標
		/// </summary>
		ILocation Location { get; }

		/// <summary>
		/// 領地
		/// </summary>
		Region Region { get; }

		/// <summary>
		/// 種族補正の判定、表示に使用
		/// </summary>
		Tribe TribeBonus { get; }

		/// <summary>
		/// 特殊マス表示に効果タイプとオーナーどちらを使うか
		/// </summary>
		SpecialCellType SpecialCellType { get; }

		/// <summary>
		/// 特殊マスのオーナー
		/// </summary>
		Region SpecialCellOwner { get; }

		bool IsBuffCell { get; }

		bool IsDmgCell { get; }

		bool IsHealCell { get; }

		bool IsSAvoidCell { get; }

		bool IsQuestionCell { get; }

		/// <summary>
		/// 現在配置されているカード
		/// </summary>
		ICard Card { get; }

		/// <summary>
		/// 現在配置されているカードID
		/// </summary>
		string CardID { get; }

		/// <summary>
		/// 現在配置されているカードの所属する単体部族を取得
		/// </summary>
		Tribe CardTribe { get; }

		/// <summary>
		/// カードが配置されているかどうか
		/// </summary>
		bool HasCard { get; }

		/// <summary>
		/// 状態が空マスかどうか
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// 四隅かどうか
		/// </summary>
		bool IsCorner { get; }

		/// <summary>
		/// This is the only settable member; every other change to a cell goes through the methods
		/// below.
		/// </summary>
		int PresetCharacterIndex { get; set; }

		/// <summary>
		/// 配置済みのカードを差し込む
		/// </summary>
		/// <param name="card"></param>
		void RegisterCard(ICard card);

		/// <summary>
		/// 配置済みのカードの参照を正常化する
		/// </summary>
		/// <param name="allCards"></param>
		void FixReference(IEnumerable<ICard> allCards);

		/// <summary>
		/// 部族補正の変更
		/// </summary>
		/// <param name="tribe"></param>
		void ChangeTribeBonus(Tribe tribe, Region owner);

		/// <summary>
		/// 特殊マスの変更
		/// </summary>
		/// <param name="special"></param>
		void ChangeSpecialCellType(SpecialCellType special, Region owner);

		/// <summary>
		/// 部族補正と特殊マスを削除する
		/// 四隅ブロックの時のみ変化したものを元に戻すときに使うこと
		/// </summary>
		void RemoveTribeBonusAndSpeciaCellType();

		/// <summary>
		/// This takes the skill's region as well as the kind, so a match can depend on which side
		/// owns the skill.
		/// </summary>
		bool IsMatch(CellKind kind, Region skillRegion);
	}
}
