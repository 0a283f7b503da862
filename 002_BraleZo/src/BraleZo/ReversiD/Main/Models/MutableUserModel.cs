/*
 * Extends the user model with setters that overwrite single fields after local changes, plus
 * helpers that forward card changes to the helper and favorite sub-models. Its factory overrides
 * make the base constructors build MutableSummaryModel, MutableHelperModel and
 * MutableFavoriteSelectionModel. The Read methods and the HelperAsMutable and FavoriteAsMutable
 * casts depend on those types. The count setters log a warning past their limit but still store
 * the value.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
namespace BraleZo.ReversiD.Main.Models
{

  public class MutableUserModel : ImmutableUserModel
  {

    /// <summary>
    /// Runs the base parameterless constructor, which already calls the overridden factories, so
    /// the sub-models are the mutable types on this path too.
    /// </summary>
    public MutableUserModel() { }

    public MutableUserModel(JSONNode node) : base(node) { }

    /// <summary>
    /// 初回プレイ状態を上書きする。
    /// </summary>
    public void ChangeFirstPlayStatus(FirstPlayStatus newStatus)
    {
      FirstPlayStatus = newStatus;
    }

    public void ChangeTutorialStatus(string newStatus)
    {
      TutorialStatus = newStatus;
    }

    public void ChangeLiliaStatus(string newStatus)
    {
      LiliaStatus = newStatus;
    }

    /// <summary>
    /// ノーマルカード保管所のサイズを上書きする。
    /// </summary>
    /// <param name="newValue">新しい情報</param>
    public void ChangeCurrentNormalCard(int newValue)
    {
      // Compared against the current MaxBoxSlot, so ChangeMaxBoxSlot should be called first when
      // both change. The value is stored even when it is over the limit.
      if (newValue > MaxBoxSlot)
      {
        Debug.LogWarning("Over MaxNormalCardBoxSlot.");
      }

      CurrentNormalCard = newValue;
    }

    /// <summary>
    /// 補強カード保管所のサイズを上書きする。
    /// </summary>
    /// <param name="newValue">新しい情報</param>
    public void ChangeCurrentReinforceCard(int newValue)
    {
      if (newValue > MaxBoxSlot)
      {
        Debug.LogWarning("Over MaxReinforceCardBoxSlot.");
      }

      CurrentReinforceCard = newValue;
    }


    /// <summary>
    /// 保管所の可能サイズを上書きする
    /// </summary>
    /// <param name="slot">新しいサイズ</param>
    public void ChangeMaxBoxSlot(int slot)
    {
      MaxBoxSlot = slot;
    }


    /// <summary>
    /// スタミナを上書きします。
    /// </summary>
    /// <param name="stamina">新しい情報</param>
    public void ChangeStamina(int stamina)
    {
      CurrentStamina = stamina;
    }

    /// <summary>
    /// スタミナを上書きします。
    /// </summary>
    /// <param name="currentStamina">新しい現在のスタミナ値</param>
    /// <param name="maxStamina">新しい最大のスタミナ値</param>
    /// <param name="recoverySpeed">新しいスタミナ回復速度</param>
    /// <param name="firstRecoveryTime">回復開始時刻</param>
    public void ChangeStamina(int currentStamina, int maxStamina, int recoverySpeed, double firstRecoveryTime)
    {
      // Passes the current value to the single-argument overload, then overwrites the maximum,
      // speed and start time that RecoveryCompleteTime reads.
      ChangeStamina(currentStamina);
      MaxStamina = maxStamina;
      RecoverySpeed = recoverySpeed;
      FirstRecoveryTime = firstRecoveryTime;
    }

    /// <summary>
    /// プレイヤーの名前を上書きします。
    /// </summary>
    /// <param name="newName">新しい名前</param>
    public void ChangeUsername(string newName)
    {
      Username = newName;
    }

    /// <summary>
    /// プレイヤーのコメントを上書きします。
    /// </summary>
    /// <param name="newComment">新しいコメント</param>
    public void ChangeUserComment(string newComment)
    {
      UserComment = newComment;
    }

    /// <summary>
    /// プレイヤーのゴールドを上書きします。
    /// </summary>
    /// <param name="newGold">新しいゴールドの情報</param>
    public void ChangeGold(long newGold)
    {
      Gold = newGold;
    }

    /// <summary>
    /// プレイヤーの友達の数を上書きします。
    /// </summary>
    /// <param name="newValue">新しいフレンド数の情報</param>
    public void ChangeCurrentFrined(int newValue)
    {
      // Only logs. The new count is kept even above MaxFriend, and in that case CanApplyFriend
      // turns false.
      if (newValue > MaxFriend)
      {
        Debug.LogWarning("Over MaxFriend.");
      }

      CurrentFriend = newValue;
    }

    /// <summary>
    /// プレイヤーのバーチャルコインを上書きします。
    /// </summary>
    /// <param name="newVC">新しいバーチャルコインの情報</param>
    public void ChangeVC(int newVC)
    {
      VC = newVC;
    }

    /// <summary>
    /// クラスマッチの進行状況を上書きする
    /// </summary>
    /// <param name="newStatus">新しい状態</param>
    public void ChangeClassMatchStatus(ImmutableClassMatchStatusModel newStatus)
    {
      ClassMatch = newStatus;
    }

    public void ChangeCupTitleId(CupTitleId newId)
    {
      // An unchanged id leaves the property untouched.
      if (CupTitleId == newId) { return; }

      CupTitleId = newId;

    }

    /// <summary>
    /// Clears the news flag on Summary. The as cast relies on CreateSummary having produced a
    /// MutableSummaryModel, as the override here does; any other type yields null and the call
    /// throws.
    /// </summary>
    public void ReadNews()
    {
      (Summary as MutableSummaryModel).ChangeNewsUpdate(false);
    }

    public void ReadReversiChannel()
    {
      (Summary as MutableSummaryModel).ChangeReversiChannelUpdate(false);
    }

    public void ReadNewsEvent()
    {
      (Summary as MutableSummaryModel).ChangeNewsEventUpdate(false);
    }

    /// <summary>
    /// プレイヤーのリバースコインを上書きします。
    /// </summary>
    /// <param name="newValue">新しいリバースコインの情報</param>
    public void ChangeReverseCoin(long newValue)
    {
      ReverseCoin = newValue;
    }

    public void ChangeRemindSNSLink(bool newValue)
    {
      RemindSNSLink = newValue;
    }

    /// <summary>
    /// プレイヤーの持つバトルコインを変更します。
    /// </summary>
    /// <param name="newValue">バトルコインの新しい値</param>
    public void ChangeBattleCoin(long newValue)
    {
      BattleCoin = newValue;
    }

    /// <summary>
    /// 持っているカードの情報更新に必要な場合だけ更新する。
    /// </summary>
    /// <param name="card">更新対象のカード</param>
    /// <returns>更新が適用されたか否か</returns>
    public bool UpdateCardIfRequired(ImmutableCardModel card)
    {
      if (card == null)
      {
        return false;
      }

      // Both updates run before their results are combined, so the helper and the favorites are
      // each updated even when the first one already matched. The method reports true if either
      // changed.
      var isUpdateHelper = HelperAsMutable.UpdateHelperCardIfExist(card);
      var isUpdateShop = FavoriteAsMutable.UpdateFavoriteIfExists(card);

      return (isUpdateHelper || isUpdateShop); // カードが更新されているかどうかだけ見てればよい
    }

    /// <summary>
    /// お気に入りカードを一括設定する
    /// </summary>
    /// <param name="cardList">お気に入りカードのリスト</param>
    public bool SetFavorites(List<ImmutableCardModel> cardList)
    {
      // A null list returns false and leaves favorites untouched. Any non-null list, even an empty
      // one, is passed on and returns true.
      if (cardList == null)
      {
        return false;
      }

      FavoriteAsMutable.SetFavorites(cardList);

      return true;
    }

    /// <summary>
    /// 助っ人カードを設定する
    /// </summary>
    /// <param name="card">設定する助っ人カード</param>
    public bool SetHelperCard(ImmutableCardModel card)
    {
      // Null returns false without touching the helper. Otherwise the method always reports true.
      if (card == null)
      {
        return false;
      }

      HelperAsMutable.SetHelperCard(card);

      return true;
    }

    /// <summary>
    /// 助っ人カードを削除する
    /// </summary>
    /// <param name="uqId">削除する助っ人カードのID</param>
    public bool RemoveHelperCardIfExist(string uqId)
    {
      // Null returns false. Otherwise the helper model's own result is returned.
      if (uqId == null)
      {
        return false;
      }

      return HelperAsMutable.RemoveHelperCardIfExist(uqId);
    }

    /// <summary>
    /// These overrides are used by the base constructors, so every instance built through this
    /// class holds mutable sub-models.
    /// </summary>
    protected override ImmutableSummaryModel CreateSummary(JSONNode node)
    {
      return new MutableSummaryModel(node);
    }

    protected override ImmutableHelperModel CreateHelper(JSONNode node)
    {
      return new MutableHelperModel(node);
    }

    protected override ImmutableFavoriteSelectionModel CreateFavorite(JSONNode node)
    {
      return new MutableFavoriteSelectionModel(node);
    }

    protected MutableHelperModel HelperAsMutable
    {
      // A direct cast that throws InvalidCastException if Helper is not a MutableHelperModel. The
      // CreateHelper override makes it one.
      get { return (MutableHelperModel)Helper; }
    }

    protected MutableFavoriteSelectionModel FavoriteAsMutable
    {
      get { return (MutableFavoriteSelectionModel)Favorite; }
    }

  }

}
