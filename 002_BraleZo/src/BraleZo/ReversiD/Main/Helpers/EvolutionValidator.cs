/*
 * Evolution-screen checks: whether a card has an evolution available at a given time, which single
 * reason blocks an evolution, and what caution text to show when a card is picked as material.
 * ShowEvolveCardCheckAlertIfRequired answers through a callback. It calls back synchronously with
 * true when an evolution exists. Otherwise it calls back with false, but only after the
 * cannot-evolve alert's handler runs. The other methods return values directly and read only the
 * card models and the current user's helper list.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using System;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// 進化画面等の進化チェック関連
    /// </summary>
    public static class EvolutionValidator
    {
        public static void ShowEvolveCardCheckAlertIfRequired(pumpkin.display.DisplayObjectContainer container_mc,
            ImmutableCardModel card,
            double now,
            Action<bool> callback)
        {
            // Delegates to the card model with the caller-supplied time value, so the same card
            // can give different answers for different times.
            bool existEvolvedCard = ExistEvolutionCard(card, now);
            if (existEvolvedCard)
            {
                callback(true);
                return;
            }

            // The alert is placed on the camera alert layer. The false result arrives only when
            // the alert handler fires, so code after this call cannot assume the callback has
            // already run.
            AlertsFactory.CreateCannotEvolutionCard(CameraHelper.AlertLayer,
                (alert, index) =>
                {
                    callback(false);
                });
        }

        public static bool ExistEvolutionCard(
            ImmutableCardModel card,
            double now)
        {
            return card.ExistEvolutionCard(now);
        }

        public static EvolveDisableReason GetEvolutionDisableReason(
            ImmutableCardModel baseCard,
            ImmutableEvolutionCardModel target)
        {
            // The checks are ordered so the combined case wins. A card below max level that is
            // also short of items yields MAX_LEVEL_AND_SHORT_NEED_ITEMS rather than either single
            // reason. SELECT_NEED_ITEMS is reached only when both the level check and the
            // item-possession check pass.
            bool isMaxLevel = baseCard.IsMaxLevel;
            bool hasAllNeedItems = target.HasAllNeedItems();

            // 両方チェック
            if (!isMaxLevel && !hasAllNeedItems)
            {
                return EvolveDisableReason.MAX_LEVEL_AND_SHORT_NEED_ITEMS;
            }

            // レベルチェック
            if (!isMaxLevel)
            {
                return EvolveDisableReason.MAX_LEVEL;
            }

            // 素材のチェック
            if (!hasAllNeedItems)
            {
                return EvolveDisableReason.SHORT_NEED_ITEMS;
            }

            // 素材の選択チェック(途中で解約した場合等)
            if (!target.IsEvolutionReadyCompleted())
            {
                return EvolveDisableReason.SELECT_NEED_ITEMS;
            }

            return EvolveDisableReason.OK;
        }

        /// <summary>
        /// 素材選択時にメッセージ再生する系
        /// </summary>
        public static string GetCautionMessageWhenMaterialSelected(ImmutableCardModel card, DeckValidator deckValidator)
        {
            // 複数表示パターンあり
            string message = string.Empty;
            
            // Each true flag appends one line ending in a newline, so the result holds zero to
            // three lines. An empty string means no caution is needed.
            bool isUsingDeck = card.IsBusy;
            bool isUsingHelper = UserManager.Instance.User.Helper.IsExist(card);
            bool isPlus = card.HPPlus > 0 || card.AttackPlus > 0;

            if (isUsingDeck)
            {
                // Only this message takes a format argument: the name of the deck that uses the
                // card, as reported by deckValidator.
                message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.EVOLUTION_USING_DECK) + "\n",
                    deckValidator.GetUsingDeckName(card));
            }

            if (isUsingHelper)
            {
                message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.EVOLUTION_USING_HELPER) + "\n");
            }

            if (isPlus)
            {
                message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.EVOLUTION_HAS_PLUS) + "\n");
            }

            return message;
        }
    }
}
