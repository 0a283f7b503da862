/*
 * Holds the changing state of one player's deck during a battle, plus a placeholder board cell and
 * records of piece moves. The deck keeps three card lists: AllCards in draw order, RestCards still
 * to draw, and a back stage that cards move into from the front of RestCards. A typical sequence
 * is an optional helper swap and Shuffle, then RemovePresetCards, then InitializeBackStage, then
 * RemoveThenDrawOne. HP is kept as the current value against a total that can be raised
 * temporarily. ToJSON_simple writes the HP, rest and back stage, and Replace reads that shape back
 * into an existing deck.
 */
using System;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using SimpleJSON;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
	public class MutableDeckModel : ImmutableDeckModel, IDeck
	{
		private readonly System.Random ran;

		[JsonProperty] private int _currentHP;

		[JsonProperty] private int _hpMask;

		/// <summary>
		/// Reads the base class's TotalHP once and uses it as the starting total, original total
		/// and current HP. Each card list gets its own copy.
		/// </summary>
		public MutableDeckModel(int id, string leaderID, System.Collections.Generic.List<ICard> cards) : base(id, leaderID, cards)
		{
			ran = new System.Random();
			RestCards = new System.Collections.Generic.List<ICard>(cards);
			AllCards = new System.Collections.Generic.List<ICard>(cards);
			var maxHP = base.TotalHP;
			TotalHP = maxHP;
			OriginalTotalHP = maxHP;
			CurrentHP = maxHP;
			BackStage = new BackStageModel();
		}

		/// <summary>
		/// Restores the raw _currentHP and _hpMask pair directly, without going through the setter,
		/// so the stored value decodes the same way as when it was saved.
		/// </summary>
		[JsonConstructor]
		public MutableDeckModel(int id, string leaderUId, Region region, ICard leader, System.Collections.Generic.List<ICard> cards, System.Collections.Generic.List<ICard> restCards,
		                        System.Collections.Generic.List<ICard> allCards, BackStageModel backStage,
		                        int totalHP, int originalTotalHP, int currentHP, int hpMask) : base(id, leaderUId, region, cards, leader)
		{
			ran = new System.Random();
			RestCards = restCards;
			AllCards = allCards;
			BackStage = backStage;
			OriginalTotalHP = originalTotalHP;
			TotalHP = totalHP;
			_currentHP = currentHP;
			_hpMask = hpMask;
		}

		public IBackStage BackStage { get; private set; }

		[JsonIgnore]
		public int CurrentHP
		{
			// The current HP is stored XORed with a mask. For example, if the value is 10 and the
			// mask is 6, the stored value is 12, and 12 ^ 6 gives 10 back.
			get { return _currentHP ^ _hpMask; }
			set
			{
				// Every assignment picks a new random mask, so the raw field changes even when the
				// HP value stays the same.
				_hpMask = ran.Next();
				_currentHP = value ^ _hpMask;
			}
		}

		public int OriginalTotalHP { get; private set; }

		public int TotalHP { get; private set; }

		[JsonIgnore] public bool IsExpandedTotalHP { get { return OriginalTotalHP < TotalHP; } }

		/// <summary>
		/// Per is clamped to 0–1, while HPPercent can go above 1 or below 0.
		/// </summary>
		[JsonIgnore] public float Per { get { return Mathf.Clamp01((float)CurrentHP / TotalHP); } }

		[JsonIgnore] public float HPPercent { get { return (float)CurrentHP / TotalHP; } }

		/// <summary>
		/// Sets the total outright rather than adding to it. IsExpandedTotalHP stays true while the
		/// new total is greater than OriginalTotalHP.
		/// </summary>
		public void ExpandTotalHP(int affectedHp)
		{
			TotalHP = affectedHp;
		}

		public void ResetExpandedHP()
		{
			TotalHP = OriginalTotalHP;
			// Lowers the current HP when it is above the restored total, so it never stays above
			// the maximum.
			if (CurrentHP > TotalHP)
			{
				CurrentHP = TotalHP;
			}
		}

		public int RecoverHP()
		{
			var beforeCurrentHP = CurrentHP;
			// Recovers half of the missing HP, rounded up. For example, with a total of 100 and
			// current HP of 35: 65 × 0.5 = 32.5, which rounds to 33, so HP becomes 68 and 33 is
			// returned. When HP is already at or above the total, nothing changes and 0 is
			// returned.
			var recoverHP = Mathf.CeilToInt((TotalHP - CurrentHP) * 0.5f);
			if (recoverHP > 0)
			{
				CurrentHP = Mathf.Clamp(CurrentHP + recoverHP, 0, TotalHP);
			}
			return (CurrentHP - beforeCurrentHP);
		}

		public void SetOriginalTotalHP(int hp)
		{
			var h = hp;
			TotalHP = h;
			OriginalTotalHP = h;
		}

		public override string ToString()
		{
			var s = string.Format("deckID:{0} {1}/{2} tribe:{3}\n", Id, CurrentHP, TotalHP, Tribe);
			s += BackStage.ToString();
			s += "\n" + "-----------------------" + " deck";
			var index1 = 0;
			foreach (var card in RestCards)
			{
				s += "" + "\n\t" + (++index1) + "\t\t" + card;
			}
			return s;
		}

		public JSONClass ToJSON_simple()
		{
			var data = new JSONClass();
			data["hp"].AsInt = CurrentHP;
			var rest = new JSONArray();
			data["rest"] = rest;
			data["backstage"] = BackStage.ToJSON_simple();
			// Each rest card is added without a key, so the order of RestCards is kept in the
			// array.
			RestCards.ForEach(card => { rest.Add(null, card.ToJSON_simple()); });
			return data;
		}

		public override System.Collections.Generic.List<ICard> AllCards { get; private set; }

		public System.Collections.Generic.List<ICard> RestCards { get; private set; }

		[JsonIgnore] public bool HasRestCard { get { return RestCards != null && RestCards.Count > 0; } }

		[JsonIgnore]
		public bool IsEmpty
		{
			get
			{
				// A deck without a back stage counts as empty even if it still has rest cards.
				if (BackStage == null)
				{
					return true;
				}
				return !HasRestCard && BackStage.Entries.Count == 0;
			}
		}

		public ICard GetCardByUqId(string cardUqId)
		{
			return AllCards.FirstOrDefault(card => card.UqId == cardUqId);
		}

		public ICard GetCardByIndex(int index)
		{
			if (AllCards == null || AllCards.Count <= index) { return null; }
			return AllCards[index];
		}

		public void InitializeBackStage()
		{
			// Fills the back stage up to its entry size, or to the number of rest cards if that is
			// smaller. The count includes entries it already holds.
			var initNum = Mathf.Min(AbstractBackStage.ENTRY_SIZE, RestCards.Count);
			while (BackStage.AllEntries.Count < initNum)
			{
				var card = DrawOne();
				RestCards.Remove(card);
				BackStage.Add(card);
			}
		}

		public void SetRegion(Region region)
		{
			Region = region;

			// Sets the region on both skills of every card in AllCards, and also on the back stage
			// entries.
			AllCards.ForEach(card =>
			{
				card.Skill_Primary.Region = Region;
				card.Skill_Secondary.Region = Region;
			});
			if (BackStage != null && BackStage.AllEntries != null)
			{
				BackStage.AllEntries.ForEach(card =>
				{
					card.Skill_Primary.Region = Region;
					card.Skill_Secondary.Region = Region;
				});
			}
		}

		public void Replace(JSONNode data)
		{
			// The saved "hp" is the current HP written by ToJSON_simple, so it is compared with
			// CurrentHP, and a mismatch throws before any state is replaced.
			if (CurrentHP != data["hp"].AsInt)
			{
				throw new Exception(string.Format("current HP should be {0}, but {1}", CurrentHP, data["hp"].AsInt));
			}
			// Rebuilds RestCards in the saved order by looking up each uid in AllCards. A uid that
			// is not found produces a null entry.
			var rests = data["rest"].AsArray.Childs.Select(node => node["uid"].Value);
			RestCards = rests.Select(uid => GetCardByUqId(uid)).ToList();

			var backStages = data["backstage"].AsArray.Childs.Select(node => node["uid"].Value);
			// Clears the back stage before refilling it, so the saved entries fully replace the
			// current ones.
			BackStage.RemoveAll();
			backStages.ToList().ForEach(uid => BackStage.Add(GetCardByUqId(uid)));
		}

		/// <summary>
		/// Moves the front rest card into the back stage and returns it. Returns null and changes
		/// nothing when no rest cards are left.
		/// </summary>
		public ICard RemoveThenDrawOne()
		{
			ICard card = null;
			if (RestCards.Count > 0)
			{
				card = DrawOne();
				RestCards.Remove(card);
				BackStage.Add(card);
			}
			return card;
		}

		private ICard DrawOne()
		{
			return RestCards[0];
		}

		internal MutableDeckModel Clone()
		{
			// The initializer overwrites what the constructor derived, so the copy keeps the
			// source's lists, HP and region. Setting CurrentHP gives the copy its own mask.
			var deck = new MutableDeckModel(Id, LeaderUId, new System.Collections.Generic.List<ICard>(AllCards)) {
				Cards = new System.Collections.Generic.List<ICard>(Cards),
				RestCards = new System.Collections.Generic.List<ICard>(RestCards),
				OriginalTotalHP = OriginalTotalHP,
				TotalHP = TotalHP,
				CurrentHP = CurrentHP,
				Region = Region,
				BackStage = BackStage.Clone(),
				ReplacedFromHelper = ReplacedFromHelper
			};
			return deck;
		}

		public void FixReference(System.Collections.Generic.IEnumerable<ICard> allCards)
		{
			if (BackStage != null)
			{
				BackStage.FixReference(allCards);
			}
		}

		[JsonIgnore]
		public ICard ReplacedFromHelper { get; private set; }

		public MutableDeckModel Shuffle(ICard helper, ICard replace)
		{
			if (helper != null)
			{
				// Clones the helper before changing it, so the caller's card keeps its own
				// AtlasIndex.
				helper = helper.Clone();

				// Picks a position from 0 to 14 among the non-leader cards, but only when the
				// caller gave no replace card.
				var index = Mathf.FloorToInt(UnityEngine.Random.value * 15);
				replace = replace ?? AllCards.Where(c => !c.IsLeader).ElementAt(index);
				Debug.Log(string.Format("[Battle] リーダーを除く15体のうち{0}番目を助っ人に <<{1}>>", index + 1, replace));

				helper.AtlasIndex = replace.AtlasIndex;

				AllCards.Remove(replace);
				AllCards.Add(helper);
				ReplacedFromHelper = replace;

				// The helper's HP is added to the current, original and total HP, so the HP ratio
				// of a full deck stays at 1.
				CurrentHP += helper.HP;
				OriginalTotalHP += helper.HP;
				TotalHP += helper.HP;
			}
			return Shuffle();
		}

		public MutableDeckModel Shuffle()
		{
			// Orders the cards by a fresh Guid each, which gives a random order, then moves the
			// leader to index 0. RestCards is then reset to the full shuffled list.
			AllCards = AllCards.OrderBy(i => Guid.NewGuid()).ToList();
			var leader = AllCards.FirstOrDefault(c => c.IsLeader);
			AllCards.Remove(leader);
			AllCards.Insert(0, leader);

			RestCards = new System.Collections.Generic.List<ICard>(AllCards);

			return this;
		}

		/// <summary>
		/// Indexes refer to positions in AllCards, so they match the order from the last Shuffle.
		/// The matching cards are removed from RestCards by UqId, and AllCards is left unchanged.
		/// </summary>
		public MutableDeckModel RemovePresetCards(int[] presetCharcterIndexes)
		{
			var presetCharacters = new System.Collections.Generic.List<ICard>();
			for (var i = 0; i < presetCharcterIndexes.Length; i++)
			{
				var card = GetCardByIndex(presetCharcterIndexes[i]);
				presetCharacters.Add(card);
			}

			RestCards = RestCards.FindAll(x =>
			{
				return !presetCharacters.Any(c => c.UqId == x.UqId);
			});

			return this;
		}

		public void ResetAllSkills()
		{
			if (AllCards == null)
			{
				return;
			}
			// Collects both skills of every card, skips the null ones, and resets the rest.
			AllCards.SelectMany(card =>
			{
				var skills = new System.Collections.Generic.List<ISkillDef>();
				skills.Add(card.Skill_Primary);
				skills.Add(card.Skill_Secondary);
				return skills;
			}).Where(skill => skill != null).ToList().ForEach(skill => skill.Reset());

		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Requires base equality first, then compares the back stage, the decoded HP values and
		/// both card lists in order.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var rightObj = obj as MutableDeckModel;
			if (rightObj == null)
			{
				return false;
			}

			var backStageEqual = rightObj.BackStage != null ? rightObj.BackStage.Equals(BackStage) : rightObj.BackStage == BackStage;
			var curHPEqual = rightObj.CurrentHP == CurrentHP;
			var originalTotalHPEqual = rightObj.OriginalTotalHP == OriginalTotalHP;
			var totalHPEqual = rightObj.TotalHP == TotalHP;
			var allCardsEqual = rightObj.AllCards.SequenceEqual(AllCards);
			var restCardsEqual = rightObj.RestCards.SequenceEqual(RestCards);

			return backStageEqual && curHPEqual && originalTotalHPEqual && totalHPEqual && allCardsEqual && restCardsEqual;
		}

		ICard IDeck.Leader { get { return this.Leader; } }

		System.Collections.Generic.List<ICard> IDeck.Cards { get { return this.Cards; } set { this.Cards = value; } }

		Region IDeck.Region { get { return this.Region; } }
	}

	#region Cell
	/// <summary>
	/// Stands in for a board position with no real cell: unknown region and tribe, no card, and a
	/// zero value.
	/// </summary>
	public class NullGameBoardCellModel : GameBoardCellModel
	{
		public NullGameBoardCellModel(int col, int row) : base(Region.UNKNOWN, col, row, Tribe.UNKNOWN, null, false, SpecialCellType.UNKNOWN, Region.BOTH, 0)
		{
		}

		[JsonConstructor]
		public NullGameBoardCellModel(ILocation location) : base(Region.UNKNOWN, location.Col, location.Row, Tribe.UNKNOWN, null, false, SpecialCellType.UNKNOWN, Region.BOTH, 0)
		{
			Location = location;
		}

		public override string ToString()
		{
			return "NullGameBoardCellModel";
		}

		/// <summary>
		/// The clone is rebuilt from Col and Row only.
		/// </summary>
		public override GameBoardCellModel Clone()
		{
			return new NullGameBoardCellModel(Col, Row);
		}

		public override string ToDebugString2()
		{
			return "-";
		}

		public override string ToDebugString()
		{
			return "-";
		}

		public override Region Region { get { return Region.UNKNOWN; } }

		/// <summary>
		/// Registering a card here always throws, and IsMatch never matches, so skill and placement
		/// checks pass over this cell.
		/// </summary>
		public override void RegisterCard(ICard card)
		{
			throw new System.Exception("NullGameBoardCellModel can't RegisterCard");
		}

		public override bool IsMatch(CellKind kind, Region skillRegion)
		{
			return false;
		}
	}
	#endregion

	#region PieceMove
	public class PieceMove
	{
		/// <summary>
		/// entries_now is an optional JSON array of back stage entries; when omitted it is null and
		/// prints as empty.
		/// </summary>
		public PieceMove(string pieceID, int col, int row, JSONArray entries_now = null)
		{
			PieceID = pieceID;
			Col = col;
			Row = row;

			Backstage = entries_now;
		}

		public string PieceID { get; private set; }

		public int Col { get; private set; }

		public int Row { get; private set; }

		public JSONArray Backstage { get; private set; }

		public override string ToString()
		{
			return string.Format(
				"\n  backstage------------- {0}" +
				"\n  col: {1}" +
				"\n  row: {2}" +
				"\n  place: {3}" +
				"\n\t",
				Entries_Now_String(), Col, Row, PieceID);
		}

		private string Entries_Now_String()
		{
			return Entries_String(Backstage, "\n\tEntries UqID");
		}

		/// <summary>
		/// Adds the label and each entry's integer value one after another, without separators.
		/// </summary>
		private string Entries_String(JSONArray entries, string label)
		{
			var s = string.Empty;
			if (entries == null)
			{
				return s;
			}
			foreach (JSONNode card in entries)
			{
				s += string.Format("{0}: {1}", label, card.AsInt);
			}
			return s;
		}
	}

	/// <summary>
	/// Marks a pass: no piece ID, and -1 for both column and row.
	/// </summary>
	public class PieceMovePass : PieceMove
	{
		public PieceMovePass() : base(null, -1, -1)
		{
		}
	}
	#endregion
}
