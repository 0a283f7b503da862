/*
 * Three promotion battle outcomes; numbering starts at 1, so a zero default matches no named
 * member.
 */
namespace BraleZo.ReversiD.Battles.Models.ClassMatch {
	public enum PromotionalBattleResult{
		NONE = 1,
		WIN,
		LOSE
	}
}
