/*
 * Cell kinds a piece can be placed on; most kinds come as self and public pairs, with unknown
 * first and question unpaired at the end.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public enum PiecePlacedCellType {
		unknown,
		charabuff_self,
		charabuff_public,
		god_self,
		god_public,
		demon_self,
		demon_public,
		dragon_self,
		dragon_public,
		dmga_self,
		dmga_public,
		dmgb_self,
		dmgb_public,
		heal_self,
		heal_public,
		savoid_self,
		savoid_public,
		question,
	}
}
