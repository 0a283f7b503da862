/*
 * Converts the main game's immutable models for the selected battle, deck, helper and PvP opponent
 * into the objects the battle side takes, copying values across one by one.
 */
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Bridge
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Battles;
    using BraleZo.ReversiD.Battles.Models;

    public static class ModelConvertor
    {
        /// <summary>
        /// Each bonus id is logged at error level first. An event area is given Env.Event in place
        /// of its own Env. All other values pass straight through from the selected area and stage.
        /// </summary>
        internal static BattleInitialInfo ConvertBattleModel(ImmutableBattleModel battle)
        {
            var stage = battle.SelectedStage;

            if (battle.BonusList != null)
            {
                battle.BonusList.ForEach(bonus => Debug.LogError("bonus id: " + bonus.Id));
            }
            var model = new BattleInitialInfo();
            model.Initialize(ConvertHelper(battle.SelectedHelper), battle.SelectedArea.No, battle.SelectedArea.IsEvent ? Env.Event : battle.SelectedArea.Env, battle.SelectedArea.AreaBossTribe, battle.SelectedArea.Name, stage.Id, stage.Name, stage.Waves, stage.WavesWithExtra, battle.BonusList, battle.SelectedArea.BattleBgm);
            return model;
        }

        internal static ImmutableDeckModel ConvertDeckModel(ICardDeck from)
        {
            // Each deck item is cast to ICard, and LINQ's Cast throws if any item is not an ICard.
            var cards = from.ToList().Cast<ICard>().ToList();
            var to = new ImmutableDeckModel(from.No, from.LeaderCardUqId, cards);
            return to;
        }

        public static Helper ConvertHelper(ImmutableBattleHelperModel helper)
        {
            Helper model = new Helper();

            // A null helper yields a Helper left at its default field values rather than null.
            if (helper == null)
                return model;

            MutableCardModel card = helper.HelperCard.CopyAsMutableCardModel();
            // The converted card's UqId is always overwritten with the fixed "helper", whatever
            // the source card's id was.
            card.UqId = "helper";
            model.Token = helper.HelperToken;
            model.Name = helper.Username;
            model.ID = helper.UserId;
            model.WonCount = helper.BattleWonCount;
            model.Rank = helper.Rank;
            model.HelperCard = card;
            model.IsFriend = helper.IsFriend;

            return model;
        }

        internal static ImmutablePvPBattleOpponentModel ConvertPvPOpponent(SimpleJSON.JSONNode json)
        {
            return new ImmutablePvPBattleOpponentModel(json);
        }
    }
}
