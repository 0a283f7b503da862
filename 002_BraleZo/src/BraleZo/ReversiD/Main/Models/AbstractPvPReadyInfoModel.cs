using BraleZo.ReversiD.Models;
namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// Base for the pre-battle context of each match mode. Each subclass sets only the fields its
	/// mode uses, and the rest stay at default.
	/// </summary>
	public abstract class AbstractPvPReadyInfoModel : IPvPReadyInfoModel
	{
		public BattleAreaModel TargetBattleArea { get; protected set; }

		public ImmutableBonusListModel BonusList { get; protected set; }

		/// <summary>
		/// 得意支援などに再利用される時がある場合にのみ使用する情報。本来は利用しない方がいい。
		/// </summary>
		public IElementCorrection ElementCorrection { get; protected set; }

		public string TargetSeason { get; protected set; }

		/// <summary>
		/// YYYYMMDD形式
		/// </summary>
		/// <value>The target date.</value>
		public string TargetDate { get; protected set; }

		/// <summary>
		/// Stored as text; the class match subclass sets it from a non-string id.
		/// </summary>
		public string BoardId { get; protected set; }

		public BWMatchTeam BWMatchTeam { get; protected set; }

		/// <summary>
		/// 時間戦のタイム
		/// </summary>
		/// <value>The battle term from time.</value>
		public double BattleTermFromTime { get; protected set; }
	}
}
