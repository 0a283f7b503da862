/*
 * Holds the mutable decks for each battle of a run, keyed by battle number starting at 1, with
 * separate dictionaries for the player and the enemy. Registration copies a given deck, may
 * shuffle it, and initializes its back stage. GetDeck hands out a clone with references fixed to
 * its own cards, and Replace stores a deck back under an existing key. A shared Instance is
 * created by the static constructor and replaced whenever the JSON constructor runs.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// バトルで使われる各プレイヤーとそのデッキを一括で管理するクラス
    /// </summary>
    public class DeckRegistry
    {
        /// <summary>
        /// Does not touch Instance; only the static constructor and the JSON constructor set it.
        /// </summary>
        public DeckRegistry()
        {
            PlayersDecks = new Dictionary<int, MutableDeckModel>();
            EnemysDecks = new Dictionary<int, MutableDeckModel>();
        }

        [JsonConstructor]
        public DeckRegistry(Dictionary<int, MutableDeckModel> playersDecks, Dictionary<int, MutableDeckModel> enemysDecks)
        {
            PlayersDecks = playersDecks;
            EnemysDecks = enemysDecks;
            // Deserializing a registry makes it the shared Instance, replacing the previous one.
            Instance = this;
        }

        static DeckRegistry()
        {
            Instance = new DeckRegistry();
        }

        public static DeckRegistry Instance { get; private set; }

        public Dictionary<int, MutableDeckModel> PlayersDecks { get; private set; }
        public Dictionary<int, MutableDeckModel> EnemysDecks { get; private set; }

        /// <summary>
        /// すべてのデッキのカードのスキルを発動できるようにする
        /// </summary>
        public void ResetSkills()
        {
            var decks = PlayersDecks.Values.Concat(EnemysDecks.Values).ToList();
            // Resets the primary and secondary skills of every card in every player and enemy
            // deck, skipping skills that are null.
            decks.ForEach(deck => deck.AllCards.ForEach(card =>
                                                        {
                                                            if (card.Skill_Primary != null)
                                                            {
                                                                card.Skill_Primary.Reset();
                                                            }
                                                            if (card.Skill_Secondary != null)
                                                            {
                                                                card.Skill_Secondary.Reset();
                                                            }
                                                        }));
        }

        public void RegisterPlayersDecks(int totalBattle, ImmutableDeckModel deck, bool withShuffle, ImmutableCardModel helper)
        {
            ICard replace = null;
            // Gives battles 1 to totalBattle each their own copy; totalBattle 0 gives an empty
            // dictionary. Each copy's ReplacedFromHelper feeds the next copy's shuffle. With 3
            // battles, battle 2 receives what battle 1 replaced, and battle 3 receives what battle
            // 2 replaced.
            PlayersDecks = Enumerable.Range(1, totalBattle).ToDictionary(i => i, i =>
            {
                var ret = CopyAndShuffle(deck, withShuffle, helper, replace);
                replace = ret.ReplacedFromHelper;
                return ret;
            });
        }

        public void RegisterEnemyDecks(SimpleJSON.JSONNode json)
        {
            // Numbers enemy decks from 1 in the order of the JSON children. Each deck is built
            // from that child's "card" array and is never shuffled.
            int i = 1;
            EnemysDecks =
                    json.Childs.ToDictionary(node => i++,
                                             node =>
                                             CopyAndShuffle(
                                                            ImmutableDeckModel.InitializeWithJSON(node["card"].AsArray)
                                                                              .GetMutableCopy(), false, null, null));
        }

        public void RegisterEnemyDecks(ImmutableDeckModel deck, bool withShuffle)
        {
            // Sets only battle 1 and leaves any other enemy battles in place.
            EnemysDecks[1] = CopyAndShuffle(deck, withShuffle, null, null);
        }

        public bool HasEnemyDecks
        {
            // False when the enemy decks are null or empty.
            get { return EnemysDecks != null && EnemysDecks.Count > 0; }
        }

        private MutableDeckModel CopyAndShuffle(ImmutableDeckModel deck, bool withShuffle, ICard helper, ICard replace)
        {
            var deckPlayer = deck.GetMutableCopy() as MutableDeckModel;

            // The as-cast yields null when the copy is not a MutableDeckModel, which is reported
            // by throwing.
            if (deckPlayer == null)
            {
                throw new Exception("deck_player is null");
            }

            // helper and replace are used only when shuffling; without a shuffle both are ignored.
            if (withShuffle)
            {
                if (helper == null)
                {
                    deckPlayer.Shuffle();
                }
                else
                {
                    deckPlayer.Shuffle(helper, replace);
                }
            }

            // The back stage is initialized after any shuffle.
            deckPlayer.InitializeBackStage();
            return deckPlayer;
        }

        /// <summary>
        /// 指定したプレイヤー種別とバトルIDのデッキの複製を返す
        /// </summary>
        public MutableDeckModel GetDeck(PlayerType ptype, int battleId)
        {
            // Any type other than PLAYER or OPPONENT throws, and so does a battle id with no
            // registered deck.
            var decks = ptype == PlayerType.PLAYER ? PlayersDecks : ptype == PlayerType.OPPONENT ? EnemysDecks : null;

            if (decks == null)
            {
                throw new Exception("invalid players type:" + ptype);
            }

            if (!decks.ContainsKey(battleId))
            {
                throw new Exception(string.Format("{0} battleID <<{1}>> has no deck", ptype, battleId));
            }

            // The clone's references are fixed against the clone's own card list.
            var deck = decks[battleId].Clone();
            deck.FixReference(deck.AllCards);
            return deck;
        }

        public List<ICard> GetAllDeckCards()
        {
            var playerDecks =
                    PlayersDecks.Values.SelectMany(deck => deck.AllCards);
            var enemyDecks =
                    EnemysDecks.Values.SelectMany(deck => deck.AllCards);
            // Collects the cards from every battle of both sides. Cards that CardIdComparer treats
            // as equal appear once.
            return playerDecks.Concat(enemyDecks).Distinct(new CardIdComparer()).ToList();
        }

        public void Replace(PlayerType ptype, int battleId, MutableDeckModel deck)
        {
            var decks = ptype == PlayerType.PLAYER ? PlayersDecks : ptype == PlayerType.OPPONENT ? EnemysDecks : null;

            if (decks == null)
            {
                throw new Exception("invalid players type:" + ptype);
            }

            if (!decks.ContainsKey(battleId))
            {
                throw new Exception(string.Format("{0} battleID <<{1}>> has no deck", ptype, battleId));
            }

            // Only overwrites an existing battle; a battle id with no deck throws above instead of
            // being added.
            decks[battleId] = deck;
        }

        public void Destroy()
        {
            // Empties both dictionaries but keeps this object as Instance.
            PlayersDecks.Clear();
            EnemysDecks.Clear();
        }
    }
}
