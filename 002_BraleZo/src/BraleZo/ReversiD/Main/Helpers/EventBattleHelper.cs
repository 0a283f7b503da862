/*
 * Static helpers read a battle area model and answer display and rule questions about events, cup
 * battles and the colosseum: whether an event is running, reward win-count progress, banner bundle
 * IDs and messages, deck-edit terms, stamina costs, cup titles and a BGM key. Cup areas are judged
 * by their schedule list's current term, while other events compare the area's from and to times
 * against APIClock. Most methods return false, 0, null or empty for a null area, while the three
 * stamina getters throw instead.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Prefs;

namespace BraleZo.ReversiD.Main.Helpers
{
	public static class EventBattleHelper
	{
		// サーバー時刻が開催期間内か？
		public static bool IsEventInSessionNow( ImmutableBattleAreaModel area ) {
			if( null == area ) {
				return false;
			}
			if( !area.IsEvent ) {
				return false;
			}
			// カップ戦エリアはスケジュールでイベント期間を判断する
			if( area.IsCup ) {
				// A cup area counts as in session whenever its schedule list has a current entry,
				// without looking at FromTime or ToTime.
				return area.ScheduleList.GetNow() != null;
			}
			return APIClock.Instance.IsInSession( area.FromTime, area.ToTime );
		}
		
		// 必要勝利回数
		public static int GetDisplayNeedWinCount( ImmutableBattleAreaModel area, int rewardIndex ) {
			if( area == null || rewardIndex < 0 ) {
				return 0;
			}
			else if( area.Rewards == null ) {
				return 0;
			}
			
			int rewardCount = area.Rewards.Count;
			if( rewardCount <= rewardIndex ) {
				return 0;
			}
			
			var reward = area.Rewards[ rewardIndex ];
			// A nonzero NeedWinCount is returned as is. Zero means a first-win reward at index 0,
			// shown as 1, or at a later index one more than the previous reward's count. Example:
			// counts 0, 3, 0 give 1, 3 and 4.
			if( reward.NeedWinCount != 0 ) {
				return reward.NeedWinCount;
			}else if( rewardIndex == 0 ) { // 初勝利報酬（rewardIndexは0だと初勝利報酬）
				return 1;
			}else {
				
				return area.Rewards[ rewardIndex - 1 ].NeedWinCount + 1;
			}
			
		}
		
		// 進捗報酬のrewardIndex
		public static int GetProgressRewardIndex( ImmutableBattleAreaModel area ) {
			if( area == null ) {
				return 0;
			}
			else if( area.Rewards == null ) {
				return 0;
			}
			
			int rewardCount = area.Rewards.Count;
			int result = rewardCount;
			// Finds the first reward not yet reached, meaning one with zero NeedWinCount or a
			// count above WinCount; if every reward is reached, Count is returned. Example: counts
			// 3, 5, 10 with WinCount 5 give index 2.
			for( int i = 0 ; i < rewardCount ; i++ ) {
				var reward = area.Rewards[ i ];
				if ( reward.NeedWinCount == 0 || area.WinCount < reward.NeedWinCount ) {
					result = i;
					break;
				}
			}
			return result;
		}
		
		// 進捗報酬まであと勝利が足りない回数
		public static int RestNeedWonForProgressReward( ImmutableBattleAreaModel area ) {
			if( area == null ) {
				return 0;
			}
			else if( area.Rewards == null ) {
				return 0;
			}
			
			// 進捗報酬のrewardIndexがarea.Rewards.Count以上になるのは、進捗報酬がなくなったとき
			int rewardIndex = GetProgressRewardIndex( area );
			if( rewardIndex >= area.Rewards.Count ) {
				// 受け取ることができる進捗報酬がない場合は"0"を返す
				return 0;
			}
			
			if( area.Rewards[ rewardIndex ].NeedWinCount == 0 ) {
				return 1;// 初勝利報酬は必要勝利回数にカウントしない
			}
			
			// The remaining wins are the target minus the current wins; with counts 3, 5, 10 and
			// WinCount 5 this is 10 - 5 = 5.
			return area.Rewards[ rewardIndex ].NeedWinCount - area.WinCount;
		}
		
		// バンドルIDを取得する
		public static string GetBannerBundleId ( ImmutableBattleAreaModel area ) {
			if ( area == null ) {
				return null;
			}
			// コロシアムとカップ戦は専用処理し、それ以外は単にエリアIDを使う
			string result = area.Id;
			// Colosseum areas use ColosseumShortId, cup areas append the lower-cased schedule term
			// to the area ID, and all others use the ID unchanged.
			if ( area.IsColosseum ) {
				result = area.ColosseumShortId;
			}else if ( area.IsCup ) {
				BraleZo.ReversiD.Main.Models.ImmutableBattleScheduleModel schedule = area.CurrentSchedule;
				BattleScheduleTerm term = BattleScheduleTerm.UNKNOWN;
				// Without a current schedule the term becomes BATTLE when ToTime is positive.
				// Otherwise it stays UNKNOWN, and the ID ends in "_unknown" after the error is
				// logged.
				if ( schedule == null ) {
					// カップ戦開催期間外なので適当に作る
					if ( area.ToTime > 0 ) {
						term = BattleScheduleTerm.BATTLE;
					}else {						
						Debug.LogWarning( "カップ戦の時間`area.ToTime`が0です" );
					}
				}else {
					term = schedule.Term;
				}
				
				// TRUCE shares the BATTLE bundle, so a cup in truce yields Id + "_battle".
				if (term == BattleScheduleTerm.TRUCE) {
					term = BattleScheduleTerm.BATTLE;
				}
				
				if (term == BattleScheduleTerm.UNKNOWN) {
					Debug.LogError( "`BattleScheduleTerm.UNKNOWN`用のバンドルはありません" );
				}
				
				string suffix = term.ToString().ToLower();
				result = area.Id + "_" + suffix;
			}
			return result;
		}

		// 現在の状況を表すメッセージを作成する
		public static string GetBannerMessage ( ImmutableBattleAreaModel area ) {
			if ( area == null ) {
				return string.Empty;
			}
			string message = "-";
			// A non-positive ToTime only logs an error, and the message is still built from it
			// below.
			if ( area.ToTime <= 0 ) {
				Debug.LogError( "`Area.ToTime`が0のため、正しいバナーメッセージが取得できません。" );
			}
			if ( area.IsCup ) {
				ImmutableBattleScheduleModel schedule = area.CurrentSchedule;
				var term = schedule == null ? BattleScheduleTerm.UNKNOWN : schedule.Term;
				// The label follows the current term, and BATTLE and TRUCE share one label. A
				// missing schedule falls to default, which uses the period label only when ToTime
				// is positive. Every branch times against area.ToTime.
				switch (term) {
				case BattleScheduleTerm.BATTLE:
				case BattleScheduleTerm.TRUCE:
					message = DateTimeUtils.CreateDurationText( area.ToTime, "開催期間" );
					break;
				case BattleScheduleTerm.PREPARATION:
					message = DateTimeUtils.CreateDurationText( area.ToTime, "準備中" );
					break;
				case BattleScheduleTerm.TOTALIZATION:
					message = DateTimeUtils.CreateDurationText( area.ToTime, "集計中" );
					break;
				case BattleScheduleTerm.RESULT:
					message = DateTimeUtils.CreateDurationText( area.ToTime, "結果掲載中" );
					break;
				default:
					// 基本的にそのほかのタイミングはないと思いますが、念のため
					if ( area.ToTime > 0 ) {
						message = DateTimeUtils.CreateDurationText( area.ToTime, "開催期間" );
					}else {
						message = "開催期間外";
					}
					break;
				}
			}else {
				message = DateTimeUtils.CreateDurationText( area.ToTime, "開催期間" );
			}
			return message;
		}

		public static bool EditableDeckTerm( ImmutableBattleAreaModel area ) {
			if ( area == null ) {
				return false;
			}
			// Deck editing is allowed only during the PREPARATION, BATTLE or TRUCE term of the
			// current schedule; a missing schedule or any other term disallows it.
			ImmutableBattleScheduleModel schedule = GetScheduleNow( area );
			if ( schedule == null ) {
				return false;
			}
			switch ( schedule.Term ) {
			case BattleScheduleTerm.PREPARATION:
			case BattleScheduleTerm.BATTLE:
			case BattleScheduleTerm.TRUCE:
				return true;
			default:
				return false;
			}
		}

		public static int GetColosseumStaminaNow( ImmutableBattleAreaModel area ) {
			if ( area == null ) {
				throw new Exception("area is null.");
			}
			// A zero base stamina throws. Otherwise BonusHelper derives the required stamina from
			// the base and the area's bonus list.
			if ( area.DefaultColosseumStamina == 0 ) {
				throw new Exception("DefaultColosseumStamina is zero.");
			}
			return BonusHelper.GetRequiredStamina( area.DefaultColosseumStamina, area.BonusList );
		}

		public static int GetCupStaminaNow( ImmutableBattleAreaModel area ) {
			if ( area == null ) {
				throw new Exception("area is null.");
			}
			if ( area.DefaultCupStamina == 0 ) {
				throw new Exception("DefaultCupStamina is zero.");
			}
			return BonusHelper.GetRequiredStamina( area.DefaultCupStamina, area.BonusList );
		}

		public static int GetEventStageStaminaNow( ImmutableBattleAreaModel area, int stageIndex ) {
			if ( area == null ) {
				throw new Exception("area is null.");
			}
			// Only the upper bound is checked: an index at or past StageCount logs and returns 0,
			// while a negative index goes on to the indexer.
			if ( area.StageCount <= stageIndex ) {
				Debug.LogError( "invalid stageIndex." );
				return 0;
			}
			int stamina = area[ stageIndex ].Stamina ;
			return BonusHelper.GetRequiredStamina( stamina, area.BonusList );
		}

		// スケジュールリストから現在の称号を求める
		// 比較には、APIの/api/get_battle_areasで取得できるユーザの順位(area.Ranking)を使う
		public static CupTitleId GetProgressCupTitleId ( ImmutableBattleAreaModel area ) {
			if ( ! area.IsCup ) {
				return CupTitleId.UNKNOWN;
			}
			CupTitleId titleId = CupTitleId.UNKNOWN;

			// 順位がなければスルー
			if ( area.Ranking <= 0 ) {
				return titleId;
			}

			// FirstOrDefault is used for its predicate's side effect, and its return value is
			// discarded. titleId takes the first threshold whose inclusive From..To range holds
			// Ranking. Example: ranges 1-10 and 11-100 with Ranking 11 give the second range's
			// title.
			area.RankingThresholds.FirstOrDefault( threshold => {
				bool isHit = threshold.From <= area.Ranking && threshold.To >= area.Ranking;
				if ( isHit ) {
					titleId = threshold.TitleId;
				}
				return isHit;
			});
			return titleId;
		}

		public static bool ExistHalfStaminaBonusNow(ImmutableBonusListModel bonusList)
		{
			if (bonusList == null)
			{
				return false;
			}

			return bonusList.ExistHalfStaminaBonusNow();
		}

		public static ImmutableBattleScheduleModel GetScheduleNow(ImmutableBattleAreaModel area)
		{
			if (area == null)
			{
				return null;
			}
			if (area.ScheduleList == null)
			{
				return null;
			}

			return area.ScheduleList.GetNow();
		}


		public static ImmutableBattleScheduleModel GetNextBattleSchedule(ImmutableBattleAreaModel area, ImmutableBattleScheduleModel schedule)
		{
			if (area == null || area.ScheduleList == null || schedule == null)
			{
				return null;
			}
			return area.ScheduleList.GetNext(schedule);
		}
		
		// カップ賞が非表示となったかどうかを判断する。
		// カップ賞は結果発表が行われる前まで表示したいが、つけている間は「称号」のように扱いたいので、この制御的なメソッドを設置した。
		// また、カップ戦は今後も定期的に実施することが確定しており、いつ廃止という情報もないので、カップ戦に限定した実装・処理にしています。
		public static bool IsDisappearCupTitleId(ImmutableBattleAreaModel cupArea, GeneralMessageListModel messageList)
		{
			if ( messageList == null ) {
				return false;
			}
			
			// カップ賞がnone
			if ( messageList.CupTitleId != CupTitleId.NONE ) {
				return false;
			}
			
			// カップ戦領域ではない
			if ( cupArea == null || !cupArea.IsCup ) {
				return false;
			}

			// カップ戦結果が出ていない
			ImmutableBattleScheduleModel schedule = GetScheduleNow(cupArea);
			if ( schedule == null || schedule.Term != BattleScheduleTerm.RESULT ) {
				return false;
			}
			
			// ユーザーのカップ賞
			var titleId = UserManager.Instance.User.CupTitleId;
			
			// ユーザーがカップ称号を持っていない（持っていなければそもそも処理する必要がない）
			if ( titleId == CupTitleId.NONE ) {
				return false;
			}
			
			// 順位はなし（カップ戦に参加していない）
			return cupArea.Ranking <= 0;
		}

		// カップ戦の開催最終日かどうか判定
		public static bool IsCupBattleLastDay(ImmutableBattleAreaModel area) {
			if (area == null) {
				return false;
			}
			
			if (!area.IsCup) {
				return false;
			}
			
			// Uses the last battle term of the schedule list. The result is false only when that
			// term is not in session and its ToTime is still ahead.
			ImmutableBattleScheduleModel schedule = area.ScheduleList.GetLastBattleTerm();
			bool isInSession = APIClock.Instance.IsInSession(schedule.FromTime, schedule.ToTime);
			// 開催最終日
			bool isLastDay =  schedule.ToTime <= APIClock.Instance.Now;
			
			return (isInSession) ? true : isLastDay;
		}
		
		
		// Eventの開催状態からBGMを決める
		public static string GetEventBGM<T>( List<T> list ) where T : ImmutableBattleAreaModel {
			// イベント中(cup含む)
			bool result = false; 

			// Only the first cup area in the list matters. The first key is chosen when that area
			// has a current schedule whose term is not RESULT, and the second key otherwise,
			// including when the list has no cup.
			var cupArea = list.FirstOrDefault (area => area.IsCup);
			if (cupArea != null) {
				var schedule = GetScheduleNow(cupArea);
				result = schedule != null && schedule.Term != BattleScheduleTerm.RESULT;
			}
			
			return  (result) ? "mus017" : "mus014";
		}		
	}

}
