namespace BraleZo.ReversiD.Battles.Models.ClassMatch {
	/// <summary>
	/// Flattens the before and after standings of one ClassMatchVO into plain values for reporting
	/// a result. The MAX values come from the after standing only.
	/// </summary>
	public class ClassMatchRegistDTO {
		public ClassMatchRegistDTO(ClassMatchVO classmatchVO) {
			ClassPoint_Before = classmatchVO.ClassMatchRegistBefore.ClassPoint;
			ClassPoint_After = classmatchVO.ClassMatchRegistAfter.ClassPoint;
			ClassFromPoint_Before = classmatchVO.ClassMatchRegistBefore.ClassFromPoint;
			ClassFromPoint_After = classmatchVO.ClassMatchRegistAfter.ClassFromPoint;
			NextClassFromPoint_Before = classmatchVO.ClassMatchRegistBefore.NextClassFromPoint;
			NextClassFromPoint_After = classmatchVO.ClassMatchRegistAfter.NextClassFromPoint;
			ClassID_Before = classmatchVO.ClassMatchRegistBefore.ClassID;
			ClassID_After = classmatchVO.ClassMatchRegistAfter.ClassID;
			BeatDown_Before = classmatchVO.ClassMatchRegistBefore.BeatDown;
			Combo_Before = classmatchVO.ClassMatchRegistBefore.Combo;
			Control_Before = classmatchVO.ClassMatchRegistBefore.Control;
			Variety_Before = classmatchVO.ClassMatchRegistBefore.Variety;
			BeatDown_After = classmatchVO.ClassMatchRegistAfter.BeatDown;
			Combo_After = classmatchVO.ClassMatchRegistAfter.Combo;
			Control_After = classmatchVO.ClassMatchRegistAfter.Control;
			Variety_After = classmatchVO.ClassMatchRegistAfter.Variety;
			BeatDown_MAX = classmatchVO.ClassMatchRegistAfter.MaxBeatDown;
			Combo_MAX = classmatchVO.ClassMatchRegistAfter.MaxCombo;
			Control_MAX = classmatchVO.ClassMatchRegistAfter.MaxControl;
			Variety_MAX = classmatchVO.ClassMatchRegistAfter.MaxVariety;
		}

		#region ClassPoint
		public int ClassPoint_Before { get; private set; }

		public int ClassPoint_After { get; private set; }

		/// <summary>
		/// Negative after a loss that took points. For example, 120 before and 95 after gives -25.
		/// </summary>
		public int AquiredPoint { get { return ClassPoint_After - ClassPoint_Before; } }
		#endregion

		#region ClClass
		/// <value>The class from point_ before.</value>
		public int ClassFromPoint_Before { get; private set; }

		/// <value>The next class from point_ before.</value>
		public int? NextClassFromPoint_Before{ get; private set; }

		/// <value>The class from point_ after.</value>
		public int ClassFromPoint_After { get; private set; }

		/// <value>The next class from point_ after.</value>
		public int? NextClassFromPoint_After{ get; private set; }

		/// <value>The beat down_ before.</value>
		public int BeatDown_Before { get; private set; }

		/// <value>The combo_ before.</value>
		public int Combo_Before { get; private set; }

		/// <value>The control_ before.</value>
		public int Control_Before { get; private set; }

		/// <value>The variety_ before.</value>
		public int Variety_Before { get; private set; }

		/// <value>The beat down_ after.</value>
		public int BeatDown_After { get; private set; }

		/// <value>The combo_ after.</value>
		public int Combo_After { get; private set; }

		/// <value>The control_ after.</value>
		public int Control_After { get; private set; }

		/// <value>The variety_ after.</value>
		public int Variety_After { get; private set; }

		/// <summary>
		/// Beats down  MAX.
		/// </summary>
		/// <value>The beat down_ max.</value>
		public int BeatDown_MAX { get; private set; }

		/// <summary>
		/// Combo  MAX.
		/// </summary>
		/// <value>The combo_ max.</value>
		public int Combo_MAX { get; private set; }

		/// <summary>
		/// Control  MAX.
		/// </summary>
		/// <value>The control_ max.</value>
		public int Control_MAX { get; private set; }

		/// <summary>
		/// Variety   MAX.
		/// </summary>
		/// <value>The variety_ max.</value>
		public int Variety_MAX { get; private set; }

		/// <summary>
		/// 対戦前のクラスのIDを取得する(プロモーション前：)
		/// </summary>
		/// <value>The I d_ before.</value>
		public BraleZo.ReversiD.Common.ClassMatchId ClassID_Before {
			get;
			private set;
		}

		/// <summary>
		/// 対戦後のクラスのIDを取得する
		/// </summary>
		/// <value>The I d_ after.</value>
		public BraleZo.ReversiD.Common.ClassMatchId ClassID_After {
			get;
			private set;
		}

		/// <summary>
		/// クラスポイントが増加しているかどうか
		/// </summary>
		/// <value><c>true</c> if this instance is increase; otherwise, <c>false</c>.</value>
		public bool IsIncrease {
			// Equal points count as an increase, so a draw goes down the promotion branch of
			// IsClassChange.
			get { return ClassPoint_Before <= ClassPoint_After; }
		}

		/// <summary>
		/// クラスが変わったかどうか
		/// </summary>
		/// <value><c>true</c> if this instance is class change; otherwise, <c>false</c>.</value>
		public bool IsClassChange {
			get {
				if (IsIncrease) {
					// With no next border (top class) there is no class above, so a gain never
					// reports a class change.
					return (NextClassFromPoint_Before.HasValue && ClassPoint_After >= NextClassFromPoint_Before.Value);
				} else {
					// A loss changes class only when the points fall below the lower border of the
					// old class. For example, border 100 and 99 after gives true.
					return ClassPoint_After < ClassFromPoint_Before;
				}
			}
		}
        
		/// <summary>
		/// プロモーション戦中なのか
		/// </summary>
		public bool PromotionBattle {
			get{ return false; }
		}

		/// <summary>
		/// 変動後のクラスポイントが保護者ポイント(下限値)と同値化どうか
		/// </summary>
		/// <value><c>true</c> if is equal to after class point; otherwise, <c>false</c>.</value>
		public bool IsEqualToAfterClassPoint {
			get {
                // The null check on NextClassFromPoint_Before keeps GetValueOrDefault's 0 from
                // matching an after value of 0 when there is no next border.
                return (ClassPoint_After == ClassFromPoint_Before || (ClassPoint_After == NextClassFromPoint_Before.GetValueOrDefault() && NextClassFromPoint_Before != null));
			}
		}

		/// <summary>
		/// バラエティのマスタオブジェクトか
		/// </summary>
		/// <value><c>true</c> if master variety; otherwise, <c>false</c>.</value>
		public bool MasterVariety {
			// A stat counts as newly mastered only if it rose in this battle and now equals the
			// cap; one that was already at the cap before does not count again.
			get { return Variety_After > Variety_Before && Variety_After == Variety_MAX; }
		}

		/// <summary>
		/// コンボのマスタオブジェクトか
		/// </summary>
		/// <value><c>true</c> if master combo; otherwise, <c>false</c>.</value>
		public bool MasterCombo {
			get { return Combo_After > Combo_Before && Combo_After == Combo_MAX; }
		}

		/// <summary>
		/// コンボロールのマスタオブジェクトか
		/// </summary>
		/// <value><c>true</c> if master control; otherwise, <c>false</c>.</value>
		public bool MasterControl {
			get { return Control_After > Control_Before && Control_After == Control_MAX; }
		}

		/// <summary>
		/// 潰しまくりのマスタオブジェクトか
		/// </summary>
		/// <value><c>true</c> if master beat down; otherwise, <c>false</c>.</value>
		public bool MasterBeatDown {
			get { return BeatDown_After > BeatDown_Before && BeatDown_After == BeatDown_MAX; }
		}
		#endregion
        
		/// <summary>
		/// 現在のクラス&獲得ポイントの次にあたるクラスを取得する
		/// </summary>
		/// <returns>The tier point.</returns>
		/// <param name="point">Point.</param>
		public int PrevTierPoint(int point) {
			// Gives the lower border to show for a point value while animating from before to
			// after. With no next border the after border is used directly.
			if (!NextClassFromPoint_Before.HasValue) {
				return ClassFromPoint_After;
			}

			if (ClassPoint_Before <= ClassPoint_After) {
				// On a gain, once the point value reaches the old next border, the after class's
				// border replaces the before one.
				return ((point >= NextClassFromPoint_Before.Value) && NextClassFromPoint_Before != null) ? ClassFromPoint_After : ClassFromPoint_Before;
			} else {
				// On a loss, the after class's border is used once the point value falls below the
				// old lower border.
				return point < ClassFromPoint_Before ? ClassFromPoint_After : ClassFromPoint_Before;
			}
		}

		/// <summary>
		/// Same branching as PrevTierPoint, but it gives the upper border; it stays null when there
		/// is no class above.
		/// </summary>
		public int? NextTierPoint(int point) {
			if (!NextClassFromPoint_Before.HasValue) {
				return NextClassFromPoint_After;
			}

			if (ClassPoint_Before <= ClassPoint_After) {
				return ((point >= NextClassFromPoint_Before.Value) && NextClassFromPoint_Before != null) ? NextClassFromPoint_After : NextClassFromPoint_Before;
			} else {
				return point < ClassFromPoint_Before ? NextClassFromPoint_After : NextClassFromPoint_Before;
			}
		}
	}	
}
