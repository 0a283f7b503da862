/*
 * Tracks one battle deck: the draw pile (RestCards), the full card set (AllCards), the back stage
 * and the deck's hit points. A battle sets it up in order: Shuffle (optionally adding a helper
 * card), then RemovePresetCards, then InitializeBackStage. After that, RemoveThenDrawOne moves
 * cards from the front of the draw pile into the back stage. CurrentHP and TotalHP are each stored
 * as the value XORed with a random mask, and the mask is replaced on every write. ToJSON_simple
 * and Replace form a pair that saves and restores the pile and back stage by card uid.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using BraleZo.ReversiD.Models;
using UnityEngine;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models
{
    public class MutableDeckModel : ImmutableDeckModel, IDeck
    {
        System.Random ran = new System.Random();
        /// <summary>
        /// The incoming list is copied twice, so removing cards from RestCards never changes
        /// AllCards. All three HP values start from the base model's total.
        /// </summary>
        public MutableDeckModel(int id, string leaderID, List<ICard> cards) : base(id, leaderID, cards)
        {
			RestCards = new List<ICard>(cards);
			AllCards = new List<ICard>(cards);
            TotalHP = OriginalTotalHP = CurrentHP = base.TotalHP;
			BackStage = new BackStageModel();
        }

        [JsonConstructor]
        public MutableDeckModel(int id, string leaderUId, Region region, ICard leader, List<ICard> cards, List<ICard> restCards, List<ICard> allCards, BackStageModel backStage, int totalHP, int originalTotalHP, int currentHP, int hpMask)
            : base(id, leaderUId, region, cards, leader)
        {
            // currentHP and hpMask are stored as a raw pair, so currentHP must be the masked value
            // that goes with hpMask. totalHP goes through the setter as a plain value and gets a
            // fresh mask.
            RestCards = restCards;
            AllCards = allCards;
            BackStage = backStage;
            OriginalTotalHP = originalTotalHP;
            TotalHP = totalHP;
            _currentHP = currentHP;
            _hpMask = hpMask;
        }

        public IBackStage BackStage { get; private set; }
		
		[JsonProperty]
		private int _currentHP;
        [JsonProperty]
        private int _hpMask;
        [JsonIgnore]
        public int CurrentHP { get { return _currentHP ^ _hpMask; } set { _hpMask = ran.Next(); _currentHP = value ^ _hpMask; } }

        /// <summary>
        /// バトル開始前の初期ライフ
        /// 助っ人付き
        /// </summary>
		public int OriginalTotalHP { get; private set; }

        [JsonProperty]
        private int _totalHP;
        [JsonProperty]
        private int _totalHPMask;
        [JsonIgnore]
        public int TotalHP { get { return _totalHP ^ _totalHPMask; } private set { _totalHPMask = ran.Next(); _totalHP = value ^ _totalHPMask; } }

        /// <summary>
        /// True only after ExpandTotalHP sets TotalHP above the original. A helper added in Shuffle
        /// raises both values equally, so it does not count as an expansion.
        /// </summary>
        [JsonIgnore]
        public bool IsExpandedTotalHP
        {
            get { return OriginalTotalHP < TotalHP; }
        }

		/// <summary>
		/// Clamped to the range 0 to 1, unlike HPPercent. For example, 120/100 gives 1 here but 1.2
		/// from HPPercent.
		/// </summary>
		[JsonIgnore]
		public float Per { get { return Mathf.Clamp01((float)CurrentHP / (float)TotalHP); } }

        [JsonIgnore]
        public float HPPercent { get { return CurrentHP / (float)TotalHP; } }
		
		/// <summary>
		/// Sets an absolute total rather than adding to it.
		/// </summary>
		public void ExpandTotalHP(int affectedHp)
        {
			TotalHP = affectedHp;
		}
		
		/// <summary>
		/// Restores the original total and caps current HP to it. For example, with original 100,
		/// expanded 150 and current 130, current becomes 100.
		/// </summary>
		public void ResetExpandedHP()
        {
			TotalHP = OriginalTotalHP;
			if (CurrentHP > TotalHP) {
				CurrentHP = TotalHP;
			}
		}

        /// <summary>
        /// 回復率50%
        /// </summary>
        /// <returns>回復してHPが増加した量</returns>
        public int RecoverHP()
        {
            // Heals half of the missing HP, rounded up. For example, total 100 and current 35 give
            // ceil(32.5) = 33, so current becomes 68 and the method returns 33. If current is
            // already at or above total, nothing changes and it returns 0.
            var prev = CurrentHP;
            var hp = Mathf.CeilToInt((TotalHP - CurrentHP) * 0.5f);
            if (hp > 0)
            {
                CurrentHP = Mathf.Clamp(CurrentHP + hp, 0, TotalHP);
            }
            return CurrentHP - prev;
        }

        public void SetOriginalTotalHP(int hp)
        {
           TotalHP = OriginalTotalHP = hp;
        }

        public override string ToString()
        {
            var ret = string.Format("deckID:{0} {1}/{2} tribe:{3}\n", Id, CurrentHP, TotalHP, Tribe);
            ret += BackStage.ToString();
            ret += "\n----------------------- deck";
            var i = 0;
            foreach (var card in RestCards)
            {
                ret += "\n\t" + (++i) + "\t\t" + card;
            }
            return ret;
        }
        
        public SimpleJSON.JSONClass ToJSON_simple()
        {
        	var ret = new SimpleJSON.JSONClass();
        	// Only current HP and card uids-bearing entries are written; Replace reads "hp" back
        	// and checks it against CurrentHP.
        	ret["hp"].AsInt = CurrentHP;
        	var rest = new SimpleJSON.JSONArray();
        	ret["rest"] = rest;
        	ret["backstage"] = BackStage.ToJSON_simple();
        	// Cards are written in draw order, so Replace rebuilds the pile in the same order.
        	RestCards.ForEach((card) => {
        	    rest.Add(null, card.ToJSON_simple());
        	});
        	
        	return ret;
        }

		public override List<ICard> AllCards { get; protected set; }
		
        public List<ICard> RestCards { get; private set; }

        [JsonIgnore]
        public bool HasRestCard
        {
            get
            {
                return RestCards != null && RestCards.Count > 0;
            }
        }

        [JsonIgnore]
        public bool IsEmpty
        {
            get { return BackStage == null || (HasRestCard == false && BackStage.Entries.Count == 0); }
        }

        /// <summary>
        /// Searches the full card set, not just the pile. It returns null when no card has that
        /// uid.
        /// </summary>
        public ICard GetCardByUqId(string cardUqId)
        {
            return AllCards.FirstOrDefault(card => card.UqId == cardUqId);
        }

        public ICard GetCardByIndex(int index)
        {
            // Returns null when AllCards is null or the index is at or past its end.
            return AllCards?.Count > index ? AllCards[index] : null;
        }
		
		public void InitializeBackStage()
        {
			// The target is fixed before drawing, so a pile shorter than ENTRY_SIZE fills the back
			// stage with every remaining card.
			var entryCount = Mathf.Min(AbstractBackStage.ENTRY_SIZE, RestCards.Count);
			while(BackStage.AllEntries.Count < entryCount)
            {
				var card = DrawOne();
				RestCards.Remove(card);
				BackStage.Add(card);
			}
		}
		
		public void SetRegion(Region region)
        {
            Region = region;
            // Pushes the region into both skills of every card, and also of the back stage
            // entries.
            AllCards.ForEach((card) =>
            {
                card.Skill_Primary.Region = Region;
                card.Skill_Secondary.Region = Region;
            });
			if (BackStage != null && BackStage.AllEntries != null) {
				BackStage.AllEntries.ForEach((card) => {
				    card.Skill_Primary.Region = Region;
				    card.Skill_Secondary.Region = Region;
				});
			}
        }
       
        /// jsonの内容に入れ替える
        public void Replace(SimpleJSON.JSONNode data)
        {
            if (CurrentHP != data["hp"].AsInt)
            {
                // The "hp" value is compared with CurrentHP, matching what ToJSON_simple writes.
                throw new Exception(string.Format("current HP should be {0}, but {1}", CurrentHP, data["hp"].AsInt));
            }
            // Each uid is looked up in AllCards, so the saved cards must already belong to this
            // deck. The back stage is emptied before being refilled.
            var restUIds = data["rest"].AsArray.Childs.Select((node) => node["uid"].Value);
            RestCards = restUIds.Select(uid => GetCardByUqId(uid)).ToList();
           
            var backStageUidList = data["backstage"].AsArray.Childs.Select((node) => node["uid"].Value);
            BackStage.RemoveAll();
            backStageUidList.ToList().ForEach(uid => BackStage.Add(GetCardByUqId(uid)));
        }

		/// <summary>
		/// Returns null and changes nothing when the pile is empty.
		/// </summary>
		public ICard RemoveThenDrawOne()
        {
			ICard newCard = null;
			if (RestCards.Count > 0)
            {
                newCard = DrawOne();
                RestCards.Remove(newCard);
                BackStage.Add(newCard);
            }
			return newCard;
		}
		
		private ICard DrawOne()
        {
			// fifo
			return RestCards[0];
		}

        internal MutableDeckModel Clone()
        {
            // New lists are made, but the card objects themselves are shared with the source deck.
            // TotalHP and CurrentHP get fresh masks, but their decoded values match the source.
            var newModel = new MutableDeckModel(Id, LeaderUId, new List<ICard>(AllCards));
            newModel.Cards = new List<ICard>(Cards);
			newModel.RestCards = new List<ICard>(RestCards);
			newModel.OriginalTotalHP = OriginalTotalHP;
			newModel.TotalHP = TotalHP;
			newModel.CurrentHP = CurrentHP;
            newModel.Region = Region;
			newModel.BackStage = BackStage.Clone();
            return newModel;
        }
		
        public void FixReference(IEnumerable<ICard> allCards) {
            if (BackStage != null) {
                BackStage.FixReference(allCards);
            }
        }

        public MutableDeckModel Shuffle(ICard helper)
        {
            // The helper is cloned before being changed, so the caller's card is not touched. Its
            // HP is added to current, original and total alike. For example, 1000 plus a helper
            // with 200 HP gives 1200 for all three.
            if (helper != null)
            {
                helper = helper.Clone();
                Debug.Log(string.Format("[Battle] デッキに 助っ人の <<{0}>> 追加", helper));
                helper.AtlasIndex = CommonDefinition.DECK_CAPACITY;

                AllCards.Add(helper);
                CurrentHP = CurrentHP + helper.HP;
                OriginalTotalHP = OriginalTotalHP + helper.HP;
                TotalHP = TotalHP + helper.HP;

            }
            return Shuffle();
        }

        public MutableDeckModel Shuffle()
        {
            // Sorting by new GUIDs gives a random order. The first card marked as leader is then
            // moved to index 0.
            AllCards = AllCards.OrderBy(i => Guid.NewGuid()).ToList();
            var leader = AllCards.FirstOrDefault(c => c.IsLeader);
            AllCards.Remove(leader);
            AllCards.Insert(0, leader);
            // The pile is rebuilt from every card, which undoes any earlier draws or preset
            // removals. That is why presets are removed after shuffling.
            RestCards = new List<ICard>(AllCards);
            return this;
        }

        /// <summary>
        /// users.json#1036-の各ユーザプリセットで使用しているキャラクターに関する情報を参照し
        /// プリセットキャラクター格納ルールに基づき、
        /// プリセットマスに配置するキャラクターをデッキ（≠山札）から削除する
        /// </summary>
        public MutableDeckModel RemovePresetCards(int[] presetCharcterIndexes)
        {
            List<ICard> presetCharacters = new List<ICard>();

            // The indexes refer to positions in AllCards, so they depend on the order that the
            // last shuffle produced.
            for (int i = 0; i < presetCharcterIndexes.Length; i++)
            {
                var card = GetCardByIndex(presetCharcterIndexes[i]);  

                presetCharacters.Add(card);
            }

            // Only the pile is filtered, matching by uid; AllCards keeps the preset cards.
            // Repeated indexes have no extra effect.
            RestCards = RestCards.FindAll(
                delegate(ICard x)
                {
                    return presetCharacters.Any(c => c.UqId == x.UqId) == false;
                }
            );
            return this;

        }

        public void ResetAllSkills()
        {
            if (AllCards == null)
            {
                return;
            }
            // Collects both skills of each card, skips the missing ones, and resets the rest.
            AllCards.SelectMany(card =>
            {
                var skills = new List<ISkillDef>();
                skills.Add(card.Skill_Primary);
                skills.Add(card.Skill_Secondary);
                return skills;
            }).Where(skill => skill != null)
                .ToList().ForEach(skill => skill.Reset());
        }

        /// <summary>
        /// Using only the base hash stays consistent with Equals, because equal decks must first
        /// pass base.Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            var that = obj as MutableDeckModel;
            if (that == null)
            {
                return false;
            }
            // HP values are compared after decoding, so decks with different masks can still be
            // equal. Both card lists must match in order.
            var backStageEquals = that.BackStage == null ? that.BackStage == BackStage : that.BackStage.Equals(BackStage);
            var currentHPEquals = that.CurrentHP == CurrentHP;
            var originalTotalHPEquals = that.OriginalTotalHP == OriginalTotalHP;
            var totalHPEquals = that.TotalHP == TotalHP;
            var allCardsEquals = that.AllCards.SequenceEqual(AllCards);
            var restCardsEquals = that.RestCards.SequenceEqual(RestCards);
            return backStageEquals
                && currentHPEquals
                && originalTotalHPEquals
                && totalHPEquals
                && allCardsEquals
                && restCardsEquals;
        }

        ICard IDeck.Leader
        {
            get { return Leader; }
        }

        List<ICard> IDeck.Cards
        {
            get { return Cards; }
            set { Cards = value; }
        }

        Region IDeck.Region
        {
            get { return Region; }
        }
    }
}
