/*
 * Evolution item kinds, numbered from UNKNOWN at 0 to CARD 4.
 */
using UnityEngine;
public enum EvolutionItemType : int
{
	UNKNOWN,
	MATERIAL,
	JEWEL,
	METAL,
	CARD,
}
