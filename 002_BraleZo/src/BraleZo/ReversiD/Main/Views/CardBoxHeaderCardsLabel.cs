/*
 * Shows the card box's current card count against its slot limit with a number display inside the
 * given asset clip.
 */
using BraleZo.ReversiD.Common;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	/**
	 * カードボックスヘッダーのカード枚数表示
	 * 現在の枚数/最大枚数
	 */
    public class CardBoxHeaderCardsLabel : AppDisplayObjectContainer
	{
		public CardBoxHeaderCardsLabel(MovieClip asset) : base(asset)
		{
			AddChildren();
		}
		
		public override void Destroy()
		{
			m_txt.Destroy();
			base.Destroy();
		}
		
		public void SetText(int total, int maxBoxSlot)
		{
			// For 45 cards and 100 slots this shows "45/100".
			m_txt.String = total + "/" + maxBoxSlot;
		}
		
		/**
		 * 枚数表示
		 */
		private NumberDisplay m_txt;
		
		private void AddChildren()
		{
			AddCardsText();
		}

		private void AddCardsText()
		{
			m_txt = NumberDisplay.Create(Assets.LinkageSWF.MAIN_NUMBERS, Common.NumberStyle.BEIGE100, Align.LEFT, 1.2f);
			mAsset_mc.addChild(m_txt);
			// Fixed offset and size inside the header asset.
			m_txt.x = 70f;
			m_txt.y = 9f;
			m_txt.Size = 36f;
		}
	}
}
