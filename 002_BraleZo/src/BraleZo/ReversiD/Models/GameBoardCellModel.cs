/*
 * Models one board cell: its owning region, location, corner flag, an optional card, a tribe bonus
 * and a special cell type, each bonus tied to an owner region. A cell counts as empty when its
 * region is UNKNOWN, and setting a new region drops the card, so a card must be registered after
 * the region it belongs to. IsMatch tests an empty cell against a CellKind filter for skills.
 * Equality and hashing are built on position, tribe bonus, region and card.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Models
{
	public class GameBoardCellModel : ICell, ILocation
	{
		/// <summary>
		/// Returned by CardID and CardUqID in place of the card's ids when no card is held.
		/// </summary>
		public static readonly string NO_CARD_CELL_ID = "NO_CARD_CELL_ID";

		// constructor

		public GameBoardCellModel(Region region, int col, int row, Tribe tribeBonus = Tribe.UNKNOWN, ICard card = null, bool isCorner = false, SpecialCellType specialCellType = SpecialCellType.UNKNOWN, Region specialCellOwner = Region.BOTH, int presetCharacterIndex = 0)
		{
			// Region is set before Card because the Region setter clears the card whenever the
			// value changes.
			Region = region;
			TribeBonus = tribeBonus;
			Card = card;
			Location = new Location(col, row);
			IsCorner = isCorner;
			SpecialCellType = specialCellType;
			SpecialCellOwner = specialCellOwner;
			PresetCharacterIndex = presetCharacterIndex;
		}

		// used by Json
		[JsonConstructor]
		public GameBoardCellModel(Region region, ILocation location, bool isCorner, Tribe tribeBonus, ICard card, SpecialCellType specialCellType, Region specialCellOwner, int presetCharacterIndex)
		{
			// Does the same assignments as the other constructor, but takes a ready Location
			// instead of building one from col and row.
			Region = region;
			TribeBonus = tribeBonus;
			Card = card;
			Location = location;
			IsCorner = isCorner;
			SpecialCellType = specialCellType;
			SpecialCellOwner = specialCellOwner;
			PresetCharacterIndex = presetCharacterIndex;
		}

		public override string ToString()
		{
			return string.Format("GameBoardCellModel ({0},{1}) {2} tribeBonus:{3} cardID:{4} isCorner:{5}", Col, Row, Region, TribeBonus, CardID, IsCorner);
		}

		public virtual string ToDebugString2()
		{
			var s = (!String.IsNullOrEmpty(CardID)) ? CardID :
						(IsEmpty ? "・" : Region.RegionToSymbol());
			return s;
		}

		public virtual string ToDebugString()
		{

			// Priority is tribe bonus, then special cell type, then the empty mark or region
			// symbol.
			var s = (TribeBonus != Tribe.UNKNOWN) ? TribeBonus.TribeToSymbol() :
					(SpecialCellType != SpecialCellType.UNKNOWN) ? SpecialCellType.SpecialToSymbol() :
					(IsEmpty ? "･" : Region.RegionToSymbol());
			return s;
		}

		public virtual GameBoardCellModel Clone()
		{
			// The copy shares the same Card object and gets a new Location built from Col and Row.
			return new GameBoardCellModel(Region, Col, Row, TribeBonus, Card, IsCorner, SpecialCellType, SpecialCellOwner, PresetCharacterIndex);
		}

		public void FixReference(IEnumerable<ICard> allCards)
		{
			// Swaps the card for the instance in allCards with the same UqId, and keeps the
			// current one if none matches.
			if (Card != null)
				Card = allCards.FirstOrDefault(card => card.UqId == Card.UqId) ?? Card;
		}

		public ILocation Location { get; protected set; }

		// corner

		public bool IsCorner { get; set; }
		
		[JsonIgnore]
		public int Col { get { return Location.Col; } }

		[JsonIgnore]
		public int Row { get { return Location.Row; } }
		
		// Buff

		public Tribe TribeBonus
		{
			get;
			internal set;
		}
		
		// SpecialCellType

		public SpecialCellType SpecialCellType { get; set; }

		public Region SpecialCellOwner { get; set; }

		[JsonIgnore]
		public bool IsBuffCell
		{
			get { return TribeBonus != Tribe.UNKNOWN; }
		}

		[JsonIgnore]
		public bool IsDmgCell
		{
			get { return SpecialCellType == SpecialCellType.DMG_A || SpecialCellType == SpecialCellType.DMG_B; }
		}

		[JsonIgnore]
		public bool IsHealCell
		{
			get { return SpecialCellType == SpecialCellType.HEAL; }
		}

		[JsonIgnore]
		public bool IsQuestionCell
		{
			get { return SpecialCellType == SpecialCellType.QUESTION; }
		}

		// PresetCharacter

		public int PresetCharacterIndex { get; set; }

		// method

		public void ChangeSpecialCellType(SpecialCellType special, Region owner)
		{
			// Setting a special type clears the tribe bonus, so this leaves only the special type
			// set.
			SpecialCellType = special;
			TribeBonus = Tribe.UNKNOWN;
			SpecialCellOwner = owner;
		}

		public void ChangeTribeBonus(Tribe tribe, Region owner)
		{
			// Setting a tribe bonus clears the special type, so this leaves only the bonus set.
			TribeBonus = tribe;
			SpecialCellType = SpecialCellType.UNKNOWN;
			SpecialCellOwner = owner;
		}

		public void RemoveTribeBonusAndSpeciaCellType()
		{
			TribeBonus = Tribe.UNKNOWN;
			SpecialCellType = SpecialCellType.UNKNOWN;
			// BOTH is also the constructor's default owner.
			SpecialCellOwner = Region.BOTH;
		}

		public virtual bool IsMatch(CellKind kind, Region skillRegion)
		{
			// if not empty, return immediately
			if (!IsEmpty)
				return false;

			if (kind.IsRandom)
				return false;

			// Self-only kinds need the skill's region to own the cell; enemy-only kinds need the
			// opposite region to own it.
			if (kind.IsSelfOnly && skillRegion != SpecialCellOwner)
				return false;

			if (kind.IsEnemyOnly && skillRegion.InvertRegion() != SpecialCellOwner)
				return false;

			// The first flag set on kind decides the test, in the order below; a kind with none of
			// them matches any empty cell that passed the checks above. E.g. IsTribe matches GOD,
			// DEMON or DRAGON bonuses but not ALL.
			return kind.IsEmpty ? IsBuffCell == false && SpecialCellType == SpecialCellType.UNKNOWN :
				kind.IsSpecial ? IsBuffCell || IsDmgCell || IsHealCell || IsQuestionCell :
				kind.IsBuff ? IsBuffCell :
				kind.IsCharaBuff ? TribeBonus == Tribe.ALL :
				kind.IsTribe ? TribeBonus == Tribe.GOD || TribeBonus == Tribe.DEMON || TribeBonus == Tribe.DRAGON :
				kind.IsGod ? TribeBonus == Tribe.GOD :
				kind.IsDemon ? TribeBonus == Tribe.DEMON :
				kind.IsDragon ? TribeBonus == Tribe.DRAGON :
				kind.IsDmg ? IsDmgCell :
				kind.IsDmgA ? SpecialCellType == SpecialCellType.DMG_A :
				kind.IsDmgB ? SpecialCellType == SpecialCellType.DMG_B :
				kind.IsHeal ? IsHealCell :
				kind.IsQuestion ? IsQuestionCell :
				true;
		}

		// card

		[JsonIgnore]
		public bool IsEmpty { get { return Region == Region.UNKNOWN; } }

		private Region region;
		public virtual Region Region
		{
			get { return this.region; }
			internal set
			{
				// Assigning the same region keeps the card; any change, including to UNKNOWN,
				// drops it.
				if (this.region == value)
				{
					return;
				}

				this.region = value;
				Card = null;
			}
		}

		public virtual void RegisterCard(ICard card)
		{
			Card = card;
		}

		public ICard Card { get; private set; }

		[JsonIgnore]
		public bool HasCard { get { return Card != null; } }

		[JsonIgnore]
		public string CardID { get { return HasCard ? Card.Id : NO_CARD_CELL_ID; } }

		[JsonIgnore]
		public Tribe CardTribe { get { return HasCard ? Card.Tribe : Tribe.UNKNOWN; } }

		[JsonIgnore]
		public string CardUqID { get { return HasCard ? Card.UqId : NO_CARD_CELL_ID; } }

		// 等価比較のために必要

		public override int GetHashCode()
		{
			// The hash uses only Col, Row and TribeBonus, which Equals also compares, so equal
			// cells hash alike. E.g. Col 2, Row 3 and a tribe hash of 0 give 17 × 25 × 26 × 23 =
			// 254150.
			var hash = 17;
			hash = hash * (23 + this.Col);
			hash = hash * (23 + this.Row);
			hash = hash * (23 + this.TribeBonus.GetHashCode());
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			GameBoardCellModel m = obj as GameBoardCellModel;
			if (m == null) return false;

			// Cards are compared with Card.Equals when the other cell has one; otherwise both
			// cells must be without a card.
			return (m.Region == this.region && m.Col == this.Col && m.Row == this.Row && m.TribeBonus == this.TribeBonus &&
					((m.HasCard) ? m.Card.Equals(this.Card) : m.HasCard == this.HasCard));
		}
	}
}
