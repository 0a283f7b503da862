/*
 * Represents a player's profile, currencies, stamina, box capacity and related sub-models, parsed
 * from one JSON node. The JSON constructor runs Parse, which reads each field with a default for
 * missing keys. Parse builds the summary, helper and favorite sub-models through virtual
 * factories, so a subclass can substitute its own types. The parameterless constructor skips Parse
 * and creates those three sub-models from null nodes, leaving every other property at its default.
 * Derived values such as stamina recovery and the box-slot limits are recomputed from the stored
 * fields on each read.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

namespace BraleZo.ReversiD.Main.Models
{

  public class ImmutableUserModel : AppModel, IUser
  {

    /// <summary>
    /// ClassMatch stays null on this path, since only Parse creates it.
    /// </summary>
    public ImmutableUserModel()
    {
      Summary = CreateSummary(null);
      Helper = CreateHelper(null);
      Favorite = CreateFavorite(null);
    }


    public ImmutableUserModel(JSONNode node)
    {
      Parse(node);
    }


    public string Username { get; protected set; }
    public string UserComment { get; protected set; }
    public string UserUqId { get; protected set; }
    public string DisplayUserUqId
    {
      get
      {
        string uqid = UserUqId;
        // Inserts two spaces after the fourth character, then at index 10 of the widened string,
        // which falls after the eighth original character. For example, ABCDEFGHIJKL becomes ABCD
        // EFGH  IJKL. UserUqId must have at least eight characters, or Insert throws.
        uqid = uqid.Insert(4, "  ");
        uqid = uqid.Insert(10, "  ");

        return uqid;
      }
    }


    public ulong UserId { get; protected set; }

    public int BattleCount { get; protected set; }
    public int BattleWonCount { get; protected set; }
    public long Gold { get; protected set; }
    public int Rank { get; protected set; }
    public int MaxRank { get; protected set; }
    public long Exp { get; protected set; }
    public long ExpProgress { get; protected set; }
    public long NextRankExp { get; protected set; }
    public int CurrentStamina { get; protected set; }
    public int MaxStamina { get; protected set; }
    /// <summary>
    /// Also true when both values are 0, as after the parameterless constructor.
    /// </summary>
    public bool IsMaxStamina { get { return MaxStamina <= CurrentStamina; } }
    public int RecoverySpeed { get; protected set; }
    public double FirstRecoveryTime { get; protected set; }
    public double RecoveryCompleteTime
    {
      get
      {
        if (IsMaxStamina)
        {
          return 0;
        }
        else
        {
          // The first point arrives at FirstRecoveryTime and each remaining one RecoverySpeed *
          // 1000 later. For example, max 10, current 7 and speed 180 give FirstRecoveryTime + 2 *
          // 180 * 1000, which is FirstRecoveryTime + 360000.
          return FirstRecoveryTime + (MaxStamina - CurrentStamina - 1) * RecoverySpeed * 1000;
        }
      }
    }
    public int MaxBoxSlot { get; protected set; }
    public int MaxCost { get; protected set; }
    public int CurrentFriend { get; protected set; }
    public int MaxFriend { get; protected set; }
    public bool CanApplyFriend { get { return CurrentFriend < MaxFriend; } }
    public int VC { get; protected set; }
    public ImmutableSummaryModel Summary { get; protected set; }
    public int Strength { get; private set; }

    public ImmutableClassMatchStatusModel ClassMatch { get; protected set; }
    public string BattleNo { get; private set; }
    public string PvPBattleNo { get; private set; }

    /// <summary>
    /// The Over properties use strict greater-than and the IsMax properties use greater-or-equal,
    /// both against the same MaxBoxSlot. With 50 slots, 50 normal cards is max but not over, while
    /// 51 is both.
    /// </summary>
    public bool IsOverMaxNormalBoxSlot
    {
      get
      {
        return CurrentNormalCard > MaxBoxSlot;
      }
    }

    public bool IsOverMaxReinforceBoxSlot
    {
      get
      {
        return CurrentReinforceCard > MaxBoxSlot;
      }
    }

    public bool IsMaxNormalBoxSlot
    {
      get
      {
        return CurrentNormalCard >= MaxBoxSlot;
      }
    }

    public bool IsMaxReinforceBoxSlot
    {
      get
      {
        return CurrentReinforceCard >= MaxBoxSlot;
      }
    }

    public string TutorialStatus { get; protected set; }
    public string LiliaStatus { get; protected set; }
    public FirstPlayStatus FirstPlayStatus { get; protected set; }
    public CupTitleId CupTitleId { get; protected set; }
    public long ReverseCoin { get; protected set; }
    public bool RemindSNSLink { get; protected set; }
    public long BattleCoin { get; protected set; }
    public ImmutableHelperModel Helper { get; protected set; }

    public bool IsOfficial { get; protected set; }

    public ImmutableFavoriteSelectionModel Favorite { get; protected set; }
    public double JoinTime { get; protected set; }

    public int CurrentNormalCard { get; protected set; }
    public int CurrentReinforceCard { get; protected set; }

    /// <summary>
    /// The factories are called from both constructors, and the parameterless one passes null, so
    /// an override receives a null node there.
    /// </summary>
    protected virtual ImmutableSummaryModel CreateSummary(JSONNode node)
    {
      return new ImmutableSummaryModel(node);
    }

    protected virtual ImmutableHelperModel CreateHelper(JSONNode node)
    {
      return new ImmutableHelperModel(node);
    }

    protected virtual ImmutableFavoriteSelectionModel CreateFavorite(JSONNode node)
    {
      return new ImmutableFavoriteSelectionModel(node);
    }

    void Parse(JSONNode node)
    {
      Username = ParseJSONValue(node, "user_name", string.Empty);
      // Removes only the platform's Environment.NewLine sequence. Where that is CRLF, a lone LF
      // stays in the name.
      Username = Username.Replace(Environment.NewLine, string.Empty);

      UserComment = ParseJSONValue(node, "user_comment", string.Empty);

      UserUqId = ParseJSONValue(node, "user_uqid", string.Empty);

      // The id is read as text and parsed as an unsigned 64-bit value. Non-numeric or negative
      // text makes UInt64.Parse throw.
      UserId = UInt64.Parse(ParseJSONValue(node, "user_id", "0"));

      BattleCount = ParseJSONValue(node, "battle_count", 0);

      BattleWonCount = ParseJSONValue(node, "battle_won_count", 0);

      Gold = ParseJSONValue(node, "gold", 0L);

      Rank = ParseJSONValue(node, "rank", 0);

      MaxRank = ParseJSONValue(node, "max_rank", 0);

      Exp = ParseJSONValue(node, "exp", 0L);
      //ランクアップ試験が完了していない状態だとマイナス値が返ってくることがあるためそれに対応
      ExpProgress = ParseJSONValue(node, "exp_progress", 0L);
      ExpProgress = (ExpProgress >= 0) ? ExpProgress : 0L;

      NextRankExp = ParseJSONValue(node, "next_rank_exp", 0L);


      CurrentStamina = ParseJSONValue(node, "curr_stamina", 0);

      MaxStamina = ParseJSONValue(node, "max_stamina", 0);

      RecoverySpeed = ParseJSONValue(node, "recovery_speed", 0);

      FirstRecoveryTime = ParseJSONValue(node, "first_recovery_time", 0.0);

      MaxBoxSlot = ParseJSONValue(node, "max_box_slot", 0);

      MaxCost = ParseJSONValue(node, "max_cost", 0);

      CurrentFriend = ParseJSONValue(node, "curr_friend", 0);

      MaxFriend = ParseJSONValue(node, "max_friend", 0);

      VC = ParseJSONValue(node, "vc", 0);

      Summary = CreateSummary(node["summary"]);

      Strength = ParseJSONValue(node, "strength", 0);

      // Built directly rather than through a virtual factory, so subclasses always get this exact
      // type.
      ClassMatch = new ImmutableClassMatchStatusModel(node["class_match"]);

      BattleNo = ParseJSONValue<string>(node, "battle_no", null);
      PvPBattleNo = ParseJSONValue<string>(node, "pvp_battle_no", null);

      TutorialStatus = ParseJSONValue<string>(node, "tutorial_status", null);

      LiliaStatus = ParseJSONValue<string>(node, "lilia_status", null);

      // Read straight through AsInt instead of ParseJSONValue. The integer is cast to the enum
      // without checking that it names a defined member.
      FirstPlayStatus = (FirstPlayStatus)node["firstplay_status"].AsInt;

      Strength = ParseJSONValue(node, "strength", 0);

      ReverseCoin = ParseJSONValue(node, "reverse_coin", 0L);

      RemindSNSLink = ParseJSONValue(node, "remind_sns_link", false);

      CupTitleId = ParseEnum(node, "cup_title_id", CupTitleId.UNKNOWN);

      BattleCoin = ParseJSONValue(node, "battle_coin", 0L);

      Helper = CreateHelper(node["helper"]);

      IsOfficial = ParseJSONValue(node, "is_official", false);

      Favorite = CreateFavorite(node["favorite"]);

      JoinTime = ParseJSONValue(node, "join_time", 0.0);

      CurrentNormalCard = ParseJSONValue(node, "curr_normal_card", 0);

      CurrentReinforceCard = ParseJSONValue(node, "curr_reinforce_card", 0);
    }


  }

}
