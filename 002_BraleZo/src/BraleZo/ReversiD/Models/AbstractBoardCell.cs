/*
 * Base for a board cell: subclasses supply position, contents and flags, and this class adds the
 * shared routines that change a cell's bonus and match cells against a skill's target kind. A cell
 * carries either a tribe bonus or a special cell type, never both through these setters, together
 * with the region that owns the bonus.
 */
namespace BraleZo.ReversiD.Models {

	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Utils;
	using System.Collections.Generic;

	public abstract class AbstractBoardCell : ICell, ILocation {
		public abstract int Col {
			get;
		}
		public abstract int Row {
			get;
		}
		public abstract ILocation Location {
			get;
		}
		public abstract Region Region {
			get;
		}
		public abstract bool IsBuffCell {
			get;
		}
		public abstract bool IsDmgCell {
			get;
		}
		public abstract bool IsHealCell {
			get;
		}
		public abstract bool IsQuestionCell {
			get;
		}
		public abstract Tribe TribeBonus {
			get;
			set;
		}
		public abstract SpecialCellType SpecialCellType {
			get;
			set;
		}
		public abstract Region SpecialCellOwner {
			get;
			set;
		}
		public abstract ICard Card {
			get;
		}
		public abstract string CardID {
			get;
		}
		public abstract bool HasCard {
			get;
		}
		public abstract bool IsEmpty {
			get;
		}
		public abstract bool IsCorner {
			get;
		}
		public abstract int PresetCharacterIndex {
			get;
			set;
		}
		public abstract Tribe CardTribe {
			get;
		}
			

		protected AbstractBoardCell(){}


		public void ChangeTribeBonus(Tribe tribe, Region owner){
			// Setting a tribe bonus clears any special cell type, and ChangeSpecialCellType does
			// the reverse.
			TribeBonus = tribe;
			SpecialCellType = SpecialCellType.UNKNOWN;
			SpecialCellOwner = owner;
		}

		public void ChangeSpecialCellType(SpecialCellType special, Region owner){
			TribeBonus = Tribe.UNKNOWN;
			SpecialCellType = special;
			SpecialCellOwner = owner;
		}

		public void RemoveTribeBonusAndSpeciaCellType(){
			TribeBonus = Tribe.UNKNOWN;
			SpecialCellType = SpecialCellType.UNKNOWN;
			// BOTH is used here as the neutral owner.
			SpecialCellOwner = Region.BOTH;
		}

		public abstract void RegisterCard(global::BraleZo.ReversiD.Models.ICard card);

		public abstract void FixReference(IEnumerable<ICard> allCards);

		/// <summary>
		/// Decides whether an empty cell fits a skill's CellKind seen from skillRegion; any cell
		/// with a card fails, and random kinds never match here.
		/// </summary>
		public bool IsMatch(CellKind kind, Region skillRegion) {
		
			if(!this.IsEmpty){
				return false;
			}
			if(kind.IsRandom){
				return false;
			}
			if(kind.IsSelfOnly){
				// A self-only kind needs the cell's bonus to belong to the casting region.
				if(skillRegion != this.SpecialCellOwner){
					return false;
				}
			}
			if(kind.IsEnemyOnly){
				// An enemy-only kind needs the owner to equal the inverted casting region.
				if(skillRegion.InvertRegion() != this.SpecialCellOwner){
					return false;
				}
			}
			
			// The first true flag in this chain decides the result, so a kind with both IsSpecial
			// and IsBuff is judged as special. A cell with no tribe bonus and no special type
			// matches an empty kind as long as IsBuffCell is false.
			if( kind.IsEmpty ){
				return !IsBuffCell && (this.SpecialCellType == SpecialCellType.UNKNOWN);
			}else if( kind.IsSpecial ){
				return IsBuffCell || IsDmgCell || IsHealCell || IsQuestionCell;
			}else if ( kind.IsBuff ) {
				return IsBuffCell;
			}else if ( kind.IsCharaBuff ) {
				return (this.TribeBonus == Tribe.ALL);
			}else if ( kind.IsTribe ) {
				return (this.TribeBonus == Tribe.GOD
					|| this.TribeBonus == Tribe.DEMON
					|| this.TribeBonus == Tribe.DRAGON);
			}else if ( kind.IsGod ) {
				return (this.TribeBonus == Tribe.GOD);
			}else if ( kind.IsDemon ) {
				return (this.TribeBonus == Tribe.DEMON);
			}else if ( kind.IsDragon ) {
				return (this.TribeBonus == Tribe.DRAGON);
			}else if ( kind.IsDmg ) {
				return IsDmgCell;
			}else if ( kind.IsDmgA ) {
				return (this.SpecialCellType == SpecialCellType.DMG_A);
			}else if ( kind.IsDmgB ) {
				return (this.SpecialCellType == SpecialCellType.DMG_B);
			}else if ( kind.IsHeal ) {
				return IsHealCell;
			}else if ( kind.IsQuestion ) {
				return IsQuestionCell;
			}
			
			// A kind with none of the flags above accepts any empty cell that passed the region
			// checks.
			return true;
			
		}

	}
}
