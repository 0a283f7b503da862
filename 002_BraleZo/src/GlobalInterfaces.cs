/*
 * Small interfaces shared across the app: alert choices and clip lookup, destroy and reset hooks,
 * user and friend profiles with IFriend extending IUser, a gacha machine cut's lifecycle, an HP
 * bar effect, a progress view and a table cell.
 */
using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public interface IAlert
{
    bool IsSelectClose { get; }
    bool IsSelectPositive { get; }
    bool IsSelectNegative { get; }
    bool IsSelectLaw { get; }
    bool HardKeyBackable { get; set; }
    MovieClip Linkage(string name);
}

public interface IDestroyable
{
    void Destroy();
}

public interface IUser
{
    ulong UserId { get; }
    string Username { get; }
    string UserComment { get; }
    int BattleCount { get; }
    int BattleWonCount { get; }
    int Rank { get; }
    CupTitleId CupTitleId { get; }
    bool IsOfficial { get; }
}

public interface IFriend : IUser
{
    ClassMatchId ClassMatchClassId { get; }
    ClassMatchId LastHighestClassId { get; }
    string LastClassRankId { get; }
    ImmutableCardModel LeaderCard { get; }
    bool IsFriend { get; }
}

public interface IGachaMachineCut
{
    void Setup(ImmutableGachaResultModel result, string bestRarityString, GachaMachineMain gachaMachineMain, GameObject cut, Action completeCallback);
    void Ready();
    void Update(float deltaTime);
    void Destroy();
    void Appear();
}

public interface IHpBarEffector
{
    /// <summary>
    /// Returns an IEnumerator, the type Unity steps through as a coroutine; delay and count default
    /// to 0.
    /// </summary>
    IEnumerator GoToHPBar(int turnCount, float delay = 0f, int count = 0);
}

public interface IProgressView
{
    float Progress { get; set; }
    float height { get; set; }
    /// <summary>
    /// The completion callback receives the view itself.
    /// </summary>
    Action<IProgressView> onCompleteEnd { get; set; }
    void ShowAt(DisplayObjectContainer target_mc);
    void Destroy();
}

public interface IResetable
{
    void Reset();
}

public interface ITableCell
{
    int Index { get; set; }
    bool LiliaIconEnabled { get; set; }
}
