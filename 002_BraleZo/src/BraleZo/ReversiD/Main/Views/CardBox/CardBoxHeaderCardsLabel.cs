/*
 * Text label inside a card box header asset that shows the card count as "total/max", so 45 cards
 * in a 100-slot box reads "45/100".
 */
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardBoxHeaderCardsLabel : AppDisplayObjectContainer
	{
		private BitmapText m_txt;

		public CardBoxHeaderCardsLabel(MovieClip asset) : base(asset)
		{
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void SetText(int total, int maxBoxSlot)
		{
			m_txt.Text = total + "/" + maxBoxSlot;
		}

		private void AddChildren()
		{
			AddCardsText();
		}

		private void AddCardsText()
		{
			// Brown bitmap text, left aligned and vertically centred, placed at a fixed offset
			// inside the asset.
			m_txt = new BitmapText(BitmapTextType.BROWN_3, TextAlignment.Left, TextBaseline.MIDDLE);
			mAsset_mc.addChild(m_txt);
			m_txt.x = 70f;
			m_txt.y = 22f;
			m_txt.FontSize(36, 100);
		}
	}
}
