/*
 * Shows a card as a tribe cell with a name header, a body coloured by tribe, the card's
 * parameters, and a label for its evolution type. The body, the optional button and the colour and
 * parameter setters come from AbstractCardTribeCell. The select button is added only when a select
 * callback is given, so the parameterless constructor builds a cell with no callbacks and no
 * button.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class EvolutionCardStatusCell : AbstractCardTribeCell
	{
		private CardTribeCellHeader mHeader_mc;
		private MovieClip mLabel_mc;

		private bool mHasButton;

		public EvolutionCardStatusCell(
		  Action<ITableCell, bool> cardSelectCallback,
		  Action<ITableCell> selectCallback = null) :
			base(cardSelectCallback, selectCallback)
		{
			// This flag is set before AddChildren, which reads it to decide whether to add the
			// button.
			mHasButton = selectCallback != null;

			AddChildren();
		}

		public EvolutionCardStatusCell() :
			this(null, null)
		{
		}

		public override Rect GetRect()
		{
			Rect rect = base.GetRect();
			// The height reaches the bottom of the body in asset coordinates; for example, a body
			// at y 120 and 300 tall gives a height of 420. The rest of the rect comes from the
			// base class.
			pumpkin.geom.Rectangle bodyRect = mBodyBase_mc.getBounds(mAsset_mc);
			rect.height = bodyRect.y + bodyRect.height;
			return rect;
		}

		public override void Destroy()
		{
			mHeader_mc.Destroy();
			mHeader_mc = null;
			base.Destroy();
		}

		public void Update(EvolutionType evolType, ImmutableCardModel card)
		{
			mHeader_mc.Update(card.Tribe, card);
			SetBodyColor(card.Tribe, false);
			SetBodyParamaters(card);
			SetEvolLabel(evolType);
		}

		private void AddChildren()
		{
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithName");
			asset.stopAll();
			AddAsset(asset);
			AddBody();
			if (mHasButton)
			{
				AddButton(ButtonType.SELECT);
			}

			mHeader_mc = new CardTribeCellHeader(AsMovieClip(mAsset_mc, "name_mc"));
			// At index 0, the header draws behind all other children of the asset.
			mAsset_mc.addChildAt(mHeader_mc, 0);
		}

		private void SetEvolLabel(EvolutionType evolType)
		{
			// The label clip is looked up on the first call and kept for later calls.
			if (mLabel_mc == null)
			{
				mLabel_mc = AsMovieClip(mAsset_mc, "label_mc");
			}
			// NORMAL shows frame 2, COMBAT shows frame 3, and any other type stays on frame 1.
			int frame = 1;
			switch (evolType)
			{
				case EvolutionType.NORMAL:
					frame = 2;
					break;
				case EvolutionType.COMBAT:
					frame = 3;
					break;
			}
			mLabel_mc.gotoAndStop(frame);
		}
	}
}
