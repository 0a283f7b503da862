/*
 * Contract for the battle screen's UI layer. It exposes the HP bar, per-piece status displays, a
 * skill status icon, a slide value and a guide range. It creates back-stage pieces, looks them up
 * by card or skill unique id, locks them, shows them and removes them. Steps that animate return
 * IEnumerator, so callers can run them as coroutines and wait for each one. Protection,
 * keep-protection and undead effects come in add and remove pairs.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;

public interface IBattleUI
{
    HpBar Hpbar { get; }
    List<PieceStatus> StatusDisplays { get; }
    SkillIcon_Status Icon_status { get; }
    float Slide { get; set; }
    IList<IBackStagePiece> BackStagePieces { get; }
    UnityEngine.Vector2 GuideRange { get; }

    void Reset();

    /// <summary>
    /// Applies attack bonus values per status display, tagged with one ExpressionType.
    /// </summary>
    IEnumerator SetATKBonus(Dictionary<PieceStatus, float> bonus, ExpressionType type);

    IBackStagePiece GetBackStagePieceBySkillUqId(string auraUqId);

    IBackStagePiece GetBackStagePieceByUqID(string uqid);

    void RemoveBackStagePiece(string uqid);

    void RemoveBackStagePieceAll();

    /// <summary>
    /// Locks every back-stage piece except the one with this uqid and returns an IBackStagePiece.
    /// UnLockPieces is the matching release, and useIcon defaults to true, as in ICanPrevent.Lock.
    /// </summary>
    IBackStagePiece LockPiecesExcept(string uqid, bool useIcon = true);

    void UnLockPieces();

    IEnumerator AddAuraDisplay(string auraID, string auraUqId);

    void HideAuraDisplayAll();

    IEnumerator AddProtection(ProtectionType type, bool isCounter);

    IEnumerator RemoveProtection();

    IEnumerator AddKeepProtection(ISkill skill);

    IEnumerator RemoveKeepProtection(ISkill skill);

    IEnumerator AddUndeadEffect(ISkill skill);

    IEnumerator RemoveUndeadEffect(ISkill skill);

    IEnumerator RefreshUndeadEffect();

    /// <summary>
    /// Builds one back-stage piece from flat card data rather than an ICard. The data covers
    /// region, ids, leader and helper flags, level, primary and secondary skill levels, attack, and
    /// buff and debuff bonuses. The primary skill uqid is the key GetBackStagePieceBySkillUqId
    /// takes.
    /// </summary>
    IBackStagePiece AddBackStagePiece(
        Region region,
        string cardID,
        string voiceID,
        string uqid,
        Tribe tribe,
        bool isLeader,
        bool isHelper,
        int lv,
        string skillID_primary,
        int skillLv_primary,
        int skillLvMax_primary,
        string skillUqId_primary,
        string skillID_secondary,
        int skillLv_secondary,
        int skillLvMax_secondary,
        int atk,
        float buffBonus,
        float debuffBonus,
        int emptySlotIndex);

    /// <summary>
    /// Every flag must be passed here. ShowAllPieces, by contrast, defaults withVoice to true.
    /// </summary>
    IEnumerator ShowPieceByCardUqId(
        string cardUqId,
        bool reqPopupAnim,
        float delay,
        bool withSE,
        bool withRichVoice);

    IEnumerator ShowAllPieces(bool reqPopupAnim, bool withSE, bool withVoice = true );

    IEnumerator Win();

    IEnumerator Lose();
}
