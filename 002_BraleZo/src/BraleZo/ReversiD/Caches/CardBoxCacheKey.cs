/*
 * Keys that name the card box caches for deck edit and power-up material.
 */
namespace BraleZo.ReversiD.Caches {
	public enum CardBoxCacheKey {
		DECK_EDIT,
		POWER_UP_MATERIAL
	}
}
