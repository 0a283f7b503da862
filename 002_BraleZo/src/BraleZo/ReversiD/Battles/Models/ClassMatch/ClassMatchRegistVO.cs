/*
 * Holds one snapshot of a player's class-match standing: class id and name, points, class
 * thresholds, promotion battle state, four play-style stats with their reachable maximums, and
 * rank. An instance is built in one of three ways: by Json.NET through the annotated constructor,
 * empty with a fresh PromotionalBattleVO, or from a SimpleJSON node. When it is built from a node,
 * missing keys fall back to defaults and optional values stay null. Properties have private
 * setters and are assigned only in constructors and in Clone. Clone copies memberwise and then
 * replaces PromotionalBattle with that object's own Clone.
 */
using System;
using Newtonsoft.Json;
using BraleZo.ReversiD.Common;
using SimpleJSON;
using BraleZo.ReversiD.Models;



namespace BraleZo.ReversiD.Battles.Models.ClassMatch {
	public class ClassMatchRegistVO {

		/// <summary>
		/// This constructor does not set CurrentHighestClassId or CurrentHighestClassName; those
		/// two are left to Json.NET through their JsonProperty attributes.
		/// </summary>
		[JsonConstructor]
		public ClassMatchRegistVO(
			ClassMatchId classId, string className, int classPoint, int classFromPoint, int? nextClassFromPoint,
			PromotionalBattleVO promotionalBattle, int continuousWinCount,
			int beatDown, int maxBeatDown, int combo, int maxCombo, int control, int maxControl,
			int variety, int maxVariety, int? classRank, string classRankID) {
			this.ClassID = classId;
			this.ClassName = className;
			this.ClassPoint = classPoint;
			this.ClassFromPoint = classFromPoint;
			this.NextClassFromPoint = nextClassFromPoint;
			this.PromotionalBattle = promotionalBattle;
			this.ContinuousWinCount = continuousWinCount;
			this.BeatDown = beatDown;
			this.MaxBeatDown = maxBeatDown;
			this.Combo = combo;
			this.MaxCombo = maxCombo;
			this.Control = control;
			this.MaxControl = maxControl;
			this.Variety = variety;
			this.MaxVariety = maxVariety;
			this.ClassRank = classRank;
			this.ClassRankID = classRankID;
		}

		public ClassMatchRegistVO() {
			// Creates a PromotionalBattle object so that IsPromotionalBattle, ToString and Clone
			// have one to read; NextClassFromPoint and ClassRank stay null.
			this.PromotionalBattle = new PromotionalBattleVO ();
		}

		public ClassMatchRegistVO(JSONNode node) {

			// When class_id fails validation, ClassID keeps the enum's default value rather than
			// DI_0.
			if( AppModel.ValidateJSONValue( node, "class_id" ) )
			{
				// The id text is upper-cased and then matched by enum name; a name that is not
				// defined maps to DI_0, and only a defined name reaches Enum.Parse, so parsing
				// cannot throw here.
				string idString = AppModel.ParseJSONValue<string>(node, "class_id", string.Empty).ToUpper();
				this.ClassID = 
					System.Enum.IsDefined( typeof(ClassMatchId), idString) ? 
					(ClassMatchId)System.Enum.Parse( typeof(ClassMatchId), idString) :
					ClassMatchId.DI_0;
			}

			ClassName			= AppModel.ParseJSONValue<string>(node, "class_name", string.Empty);
			ClassPoint			= AppModel.ParseJSONValue<int>(node, "class_point", 0);
			ClassFromPoint		= AppModel.ParseJSONValue<int>(node, "class_from_point", 0);
			// NextClassFromPoint stays null when the key is absent; the DTO's tier methods branch
			// on that null as meaning there is no next threshold.
			if( AppModel.ValidateJSONValue( node, "next_class_from_point" ) )
			{
				NextClassFromPoint = AppModel.ParseJSONValue<int>(node, "next_class_from_point", 0);
			}
			// A missing promotion_battle still yields an object, so this property is not null
			// after this constructor.
			PromotionalBattle	= AppModel.ValidateJSONValue( node, "promotion_battle" ) ? 
									new PromotionalBattleVO(node["promotion_battle"]) :
									new PromotionalBattleVO();
			ContinuousWinCount	= AppModel.ParseJSONValue<int>(node, "continuous_win_cnt", 0 );
			BeatDown			= AppModel.ParseJSONValue<int>(node, "beat_down", 0 );
			MaxBeatDown			= AppModel.ParseJSONValue<int>(node, "max_beat_down", 0 );
			Combo				= AppModel.ParseJSONValue<int>(node, "combo", 0 );
			MaxCombo			= AppModel.ParseJSONValue<int>(node, "max_combo", 0 );
			Control				= AppModel.ParseJSONValue<int>(node, "control", 0 );
			MaxControl			= AppModel.ParseJSONValue<int>(node, "max_control", 0 );
			Variety				= AppModel.ParseJSONValue<int>(node, "variety", 0 );
			MaxVariety			= AppModel.ParseJSONValue<int>(node, "max_variety", 0 );
			// ClassRank stays null unless class_rank passes validation.
			if( AppModel.ValidateJSONValue( node, "class_rank" ) )
			{
				ClassRank			= AppModel.ParseJSONValue<int>(node, "class_rank", 0 );
			}
			ClassRankID			= AppModel.ParseJSONValue<string>(node, "class_rank_id", string.Empty);

			{
				// Unlike class_id, this key is read without ValidateJSONValue, so any value that
				// is not an enum name after upper-casing ends up as DI_0.
				string idString = AppModel.ParseJSONValue<string>(node, "curr_highest_class_id", string.Empty).ToUpper();
				this.CurrentHighestClassId = 
					System.Enum.IsDefined( typeof(ClassMatchId), idString) ? 
						(ClassMatchId)System.Enum.Parse( typeof(ClassMatchId), idString) :
						ClassMatchId.DI_0;
			}

			CurrentHighestClassName	= AppModel.ParseJSONValue<string>(node, "curr_highest_class_name", string.Empty 	);
			
		}
		/// <summary>
		/// クラスのID
		/// </summary>
		public ClassMatchId ClassID {
			get;
			private set;
		}
		/// <summary>
		/// クラスの名称
		/// </summary>
		public string ClassName {
			get;
			private set;
		}
		/// <summary>
		/// クラスポイント
		/// </summary>
		public int ClassPoint {
			get;
			private set;
		}
		/// <summary>
		/// 過去の最高ランク識別子
		/// </summary>
		[JsonProperty]
		public ClassMatchId CurrentHighestClassId {
			get;
			private set;
		}
		/// <summary>
		/// 過去の最高ランク名
		/// </summary>
		[JsonProperty]
		public string CurrentHighestClassName {
			get;
			private set;
		}
		/// <summary>
		/// 何以上でこのクラス
		/// </summary>
		public int ClassFromPoint {
			get;
			private set;
		}
		/// <summary>
		/// 次のクラスがスタートするボーダー
		/// </summary>
		public int? NextClassFromPoint {
			get;
			private set;
		}
		/// <summary>
		/// 勝ち抜き戦の内容（昇級バトルなど行っていない場合、総数などが 0 が入っている）
		/// </summary>
		public PromotionalBattleVO PromotionalBattle {
			get;
			private set;
		}
		/// <summary>
		/// PromotionalBattleを持っているオブジェクトが、昇級バトル中なのか。
		/// </summary>
		public bool IsPromotionalBattle {
			get {
				// Counts as a promotion battle only when both BattleTotalCount and NeedWinCount
				// are present; WinCount plays no part.
				return PromotionalBattle != null &&  PromotionalBattle.BattleTotalCount != null && PromotionalBattle.NeedWinCount != null ;
                }
		}
		/// <summary>
		/// 連続勝利数
		/// </summary>
		public int ContinuousWinCount {
			get;
			private set;
		}
		/// <summary>
		/// 潰しまくり度
		/// </summary>
		public int BeatDown {
			get;
			private set;
		}
		/// <summary>
		/// 潰しまくり度の、到達可能最大値
		/// </summary>
		public int MaxBeatDown {
			get;
			private set;
		}
		/// <summary>
		/// 潰しまくりの数値が、最大値になったかどうか）
		/// </summary>
		public bool IsAchievedBeatDown {
			get {
				// True at or above the maximum, so when both keys are missing (MaxBeatDown 0,
				// BeatDown 0) the stat already counts as achieved.
				return MaxBeatDown <= BeatDown;
			}
		}
		/// <summary>
		/// コンボ度
		/// </summary>
		public int Combo {
			get;
			private set;
		}
		/// <summary>
		/// コンボ度の、到達可能最大値
		/// </summary>
		public int MaxCombo {
			get;
			private set;
		}
		/// <summary>
		/// コンボの数値が、最大値になったかどうか）
		/// </summary>
		public bool IsAchivedCombo {
			get {
				// Uses the same at-or-above rule as IsAchievedBeatDown, so a missing max_combo of
				// 0 reports the stat as achieved.
				return MaxCombo <= Combo;
			}
		}
		/// <summary>
		/// コントロール度
		/// </summary>
		public int Control {
			get;
			private set;
		}
		/// <summary>
		/// コントロール度の、到達可能最大値
		/// </summary>
		public int MaxControl {
			get;
			private set;
		}
		/// <summary>
		/// コントロールの数値が、最大値になったかどうか）
		/// </summary>
		public bool IsAchivedControl {
			get {
				// Uses the same at-or-above rule, so a Control above MaxControl still reports
				// true.
				return MaxControl <= Control;
			}
		}
		/// <summary>
		/// バラエティ度
		/// </summary>
		public int Variety {
			get;
			private set;
		}
		/// <summary>
		/// バラエティ度の、到達可能最大値
		/// </summary>
		public int MaxVariety {
			get;
			private set;
		}
		/// <summary>
		/// バラエティの数値が、最大値になったかどうか）
		/// </summary>
		public bool IsAchivedVariety {
			get {
				// Uses the same rule; a missing max_variety of 0 reports true.
				return MaxVariety <= Variety;
			}
		}
		/// <summary>
		/// Null when the source JSON has no valid class_rank.
		/// </summary>
		public int? ClassRank {
			get;
			private set;
		}
		public string ClassRankID {
			get;
			private set;
		}

		public override string ToString() {
			// The text covers every field except CurrentHighestClassId and
			// CurrentHighestClassName, and prints an empty string for a null PromotionalBattle.
			return string.Format (
                    "[ClassMatchRegistVO: ClassID={0}, ClassName={1}, ClassPoint={2}, ClassFromPoint={3}, NextClassFromPoint={4}, PromotionalBattle={5}, IsPromotionalBattle={6}, ContinuousWinCount={7}, BeatDown={8}, MaxBeatDown={9}, IsAchievedBeatDown={10}, Combo={11}, MaxCombo={12}, IsAchivedCombo={13}, Control={14}, MaxControl={15}, IsAchivedControl={16}, Variety={17}, MaxVariety={18}, IsAchivedVariety={19}, ClassRank={20}, ClassRankID={21}]",
				ClassID,
				ClassName,
				ClassPoint,
				ClassFromPoint,
				NextClassFromPoint,
				PromotionalBattle == null ? string.Empty : PromotionalBattle.ToString(),
				IsPromotionalBattle,
				ContinuousWinCount,
				BeatDown,
				MaxBeatDown,
				IsAchievedBeatDown,
				Combo,
				MaxCombo,
				IsAchivedCombo,
				Control,
				MaxControl,
				IsAchivedControl,
				Variety,
				MaxVariety,
				IsAchivedVariety,
				ClassRank,
				ClassRankID);
		}

		public ClassMatchRegistVO Clone() {
			// MemberwiseClone copies value fields and shares references, so PromotionalBattle is
			// replaced next to keep the copy's promotion state apart from the original's; this
			// step needs a non-null PromotionalBattle.
			ClassMatchRegistVO vo = (ClassMatchRegistVO)this.MemberwiseClone();
			vo.PromotionalBattle = this.PromotionalBattle.Clone();
			return vo;
		}
	}
}
