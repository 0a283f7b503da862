using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// バトル画面UI
	/// </summary>
	public interface IBattleUI {
		#region Property

		/// <summary>
		/// HPバー
		/// </summary>
		HpBar Hpbar { get;}

		/// <summary>
		/// ステータス表示一覧
		/// </summary>
		List<BackStageStatusDisplay> StatusDisplays { get;}

		/// <summary>
		/// ステータス情報アイコン
		/// </summary>
		SkillIcon_Status Icon_status { get; }

		/// <summary>
		/// スライド：バックステージヘの侵入度合
		/// </summary>
		float Slide { get; set;}

		/// <summary>
		/// バックステージ駒一覧
		/// </summary>
		IList<IBackStagePiece> BackStagePieces { get; }

		Vector2 GuideRange { get; }

		#endregion

		/// <summary>
		/// ステータスアイコンを半分の大きさにリセット
		/// </summary>
		void Reset();

		/// <summary>
		/// ステータスアイコンの表示母数に算出したボーナスを反映する
		/// </summary>
		/// <param name="bonus">算出したボーナスをステータスアイコンをキーに登録したDictionary</param>
		/// <param name="type">表示時の色を変更する基準</param>
		/// <returns></returns>
		IEnumerator SetATKBonus(Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType type);

		/// <summary>
		/// This is keyed by skill unique id, while GetBackStagePieceByUqID takes a different key;
		/// don't pass one id to the other.
		/// </summary>
		IBackStagePiece GetBackStagePieceBySkillUqId(string auraUqId);

		IBackStagePiece GetBackStagePieceByUqID(string uqid);


		#region バックステージ制御

		/// <summary>
		/// バックステージ駒の除去
		/// </summary>
		/// <param name="uqid"></param>
		void RemoveBackStagePiece(string uqid);

		/// <summary>
		/// 全てのバックステージ駒の除去
		/// </summary>
		void RemoveBackStagePieceAll();

		/// <summary>
		/// 特性上「指定障害」かげ「Xターン後」入れ替え予定の駒を外し、残りをタップできない状態にする
		/// </summary>
		/// <param name="uqid"></param>
		/// <returns></returns>
		IBackStagePiece LockPiecesExcept(string uqid, bool useIcon = true);

		/// <summary>
		/// >全ての駒を操作できるようにする
		/// </summary>
		void UnLockPieces();
		#endregion

		/// <summary>
		/// 駒を混乱状態にする
		/// </summary>
		/// <returns></returns>
		IEnumerator UpdateConfuseEffect(List<string> confusedUqId);

		/// <summary>
		/// 混乱状態解除
		/// </summary>
		void HideConfuseEffect();

		#region オーラ/カードスキル

		/// <summary>
		/// オーラ or カード
		/// </summary>
		/// <param name="auraID"></param>
		/// <param name="auraUqId"></param>
		/// <returns></returns>
		IEnumerator AddAuraDisplay(string auraID, string auraUqId);

		/// <summary>
		/// 全てのオーラアイコンを破棄
		/// </summary>
		void HideAuraDisplayAll();

		#endregion
		#region 駒保護

		/// <summary>
		/// RemoveProtection takes no type, so it cannot target one protection among several.
		/// </summary>
		IEnumerator AddProtection(ProtectionType type, bool isCounter);

		IEnumerator RemoveProtection();

		/// <summary>
		/// Removal takes the same ISkill, so keep the instance that was passed to the matching Add.
		/// </summary>
		IEnumerator AddKeepProtection(ISkill skill);

		IEnumerator RemoveKeepProtection(ISkill skill);

		IEnumerator AddUndeadEffect(ISkill skill);

		IEnumerator RemoveUndeadEffect(ISkill skill);

		IEnumerator RefreshUndeadEffect();
		#endregion

		#region バックステージ管理

		/// <summary>
		/// バックステージ駒を追加
		/// </summary>
		/// <param name="region"></param>
		/// <param name="cardID"></param>
		/// <param name="voiceID"></param>
		/// <param name="uqid"></param>
		/// <param name="tribe"></param>
		/// <param name="isLeader"></param>
		/// <param name="isHelper"></param>
		/// <param name="lv"></param>
		/// <param name="skillID_primary"></param>
		/// <param name="skillLv_primary"></param>
		/// <param name="skillLvMax_primary"></param>
		/// <param name="skillUqId_primary"></param>
		/// <param name="skillID_secondary"></param>
		/// <param name="skillLv_secondary"></param>
		/// <param name="skillLvMax_secondary"></param>
		/// <param name="atk"></param>
		/// <param name="buffBonus"></param>
		/// <param name="debuffBonus"></param>
		/// <returns></returns>
		IBackStagePiece AddBackStagePiece(Region region, string cardID, string voiceID, string uqid,
		       Tribe tribe, bool isLeader, bool isHelper, int lv, 
		       string skillID_primary, int skillLv_primary, int skillLvMax_primary, string skillUqId_primary,
		       string skillID_secondary, int skillLv_secondary, int skillLvMax_secondary, int atk, float buffBonus, float debuffBonus, int emptySlotIndex);
		/// <summary>
		/// 駒を表示する
		/// </summary>
		/// <param name="uqId"></param>
		/// <param name="reqPopupAnim"></param>
		/// <param name="delay"></param>
		/// <returns></returns>
		IEnumerator ShowPieceByCardUqId(string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice);

				#endregion

		/// <summary>
		/// withVoice defaults to true. Like Win and Lose, this is a coroutine and must be iterated
		/// to run.
		/// </summary>
		IEnumerator ShowAllPieces(bool reqPopupAnim, bool withSE, bool withVoice = true);
		IEnumerator Win();
		IEnumerator Lose();

				#region クローズゲージ

		/// <summary>
		/// 呪われたゲージの表示
		/// </summary>
		/// <param name="targetUqId"></param>
		/// <param name="curseDamage"></param>
		/// <param name="curseAmount"></param>
		/// <returns></returns>
		IEnumerator CurseEffect(string targetUqId, int curseDamage, int curseAmount);
		#endregion
	}
}
