/*
 * Card slot styles, with UNKNOWN as the zero default, FAVORITE_SLOT 3.
 */
using UnityEngine;
public enum CardSlotStyle
{
UNKNOWN,
CARD_BOX_SALE_SLOT,
DECK_EDIT_SLOT,
FAVORITE_SLOT
}
