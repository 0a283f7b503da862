/*
 * Wraps a ClassMatchVO received through Json.NET and derives flags about a match from its before
 * and after records. These flags cover promotion-battle state, win counts, the ranking-battle case
 * and whether the class id rose or fell. The ClassMatch getter throws when the wrapped value is
 * null, so every property that reads through it throws too instead of returning null.
 * UpdateClassMatchRegist passes only WIN or LOSE results on to the wrapped value.
 */
using System;
using Newtonsoft.Json;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models.ClassMatch {
	public class ClassMatchRegistProxy {
		
		private ClassMatchVO _classMatch;		
	
		[JsonConstructor]
		public ClassMatchRegistProxy(ClassMatchVO classMatchVO) {
			this.ClassMatch = classMatchVO;
		}

		public  ClassMatchVO ClassMatch {
			get { 
				// A null value is reported by throwing, so callers must construct the proxy with a
				// non-null ClassMatchVO.
				if( _classMatch == null) {
					throw new Exception("class match data is not accessable.");
				}
				return _classMatch; 
			}

			private set { _classMatch = value; }
		}

		public string ClassMatch_Before {
			get { return this.ClassMatch == null ? null : this.ClassMatch.ClassMatch_Before; }
		}

		public string ClassMatch_After {
			get { return this.ClassMatch == null ? null : this.ClassMatch.ClassMatch_After; }
		}
        
		/// <summary>
		/// 対戦後に昇級バトル中なのか（サーバー通信中は動いてないので、対戦前で判定）
		/// </summary>
		/// <value><c>true</c> if is promotional match; otherwise, <c>false</c>.</value>
		public bool IsPromotionalMatch {
			get { 
				// Only the before record is consulted, because the after state is not yet updated
				// while the server exchange is pending.
				return 
					ClassMatch.ClassMatchRegistBefore.PromotionalBattle != null && 
					ClassMatch.ClassMatchRegistBefore.IsPromotionalBattle; 
			}
		}
        
		/// <summary>
		/// 昇級バトル開始か判定
		/// </summary>
		/// <returns><c>true</c>, if promotional match start was ised, <c>false</c> otherwise.</returns>
		public bool IsPromotionalMatchStart {
			get { 
				// True only on the transition from not being in a promotion battle before the
				// match to being in one after it.
				return 
					!ClassMatch.ClassMatchRegistBefore.IsPromotionalBattle && 
					ClassMatch.ClassMatchRegistAfter.IsPromotionalBattle; 
			}
		}

		public int WinCountBefore {
			// Reads WinCount directly from the before record's PromotionalBattle with no null
			// check of its own.
			get { return ClassMatch.ClassMatchRegistBefore.PromotionalBattle.WinCount; }
		}
        
		public int WinCountAfter {
			get { return ClassMatch.ClassMatchRegistAfter.PromotionalBattle.WinCount; }
		}
		
		public bool IsRankingBattle {
			// A match counts as a ranking battle when the class id before the match is DI_0.
			get{ return ClassMatch.ClassMatchRegistBefore.ClassID == ClassMatchId.DI_0; }
		}

		public bool IsClassUp {
			// Compares the enum's underlying integers, so it depends on enum order: before 3 and
			// after 4 gives 1, which counts as a class up.
			get{ return (int)ClassMatch.ClassMatchRegistAfter.ClassID - (int)ClassMatch.ClassMatchRegistBefore.ClassID > 0; }
		}
		
		public bool IsClassDown {
			get{ return (int)ClassMatch.ClassMatchRegistAfter.ClassID - (int)ClassMatch.ClassMatchRegistBefore.ClassID < 0; }
		}

		public bool IsClassChanged {
			get{ return IsClassUp || IsClassDown; }
		}
        
		/// <summary>
		/// 対戦結果を適応したクラス情報に適応（サーバーから送信されたオブジェクトの上から下に適応される）
		/// </summary>
		public void UpdateClassMatchRegist(BattleResult result) {
			// Any result other than WIN or LOSE leaves the class data unchanged.
			if (result == BattleResult.WIN || result == BattleResult.LOSE) {
				ClassMatch.SetResult(result);
			}
		}
		
	}
}
