/*
 * Shows a card's HP as a right-aligned number, followed by a smaller "(+n)" bonus when that bonus
 * is nonzero, both inside the wrapped clip. UpdateCard chooses between current and maximum values.
 * The Set methods recreate each number display only when its colour style changes, and Layout then
 * places the main number to the left of the bonus.
 */
using System;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;

using NumberStyle = BraleZo.ReversiD.Common.NumberStyle;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
  public class CardDetailViewHP : AppDisplayObjectContainer
  {
    protected ImmutableCardModel mCard;
    protected CardSpecialInfo mSpecialInfo;

    protected BitmapFontDisplay mHP_mc;
    protected BitmapFontDisplay mHPPlus_mc;

    public CardDetailViewHP( MovieClip asset ):base( asset )
    {
    }

    public override void Destroy()
    {
      RemoveHP();
      RemoveHPPlus();
      base.Destroy();
    }

    public void UpdateCard( ImmutableCardModel card, CardSpecialInfo specialInfo, bool isMaxDisplay )
    {
      mCard = card;
      mSpecialInfo = specialInfo;

      if ( isMaxDisplay )
      {
        // MAX mode shows MaxHP and MaxHPPlus. Otherwise the card's current HP and HPPlus are
        // shown.
        Update( mCard.MaxHP, mCard.MaxHPPlus, isMaxDisplay );
      }
      else
      {
        Update( card.HP, card.HPPlus, isMaxDisplay );
      }
    }
    
    protected override void Layout()
    {
      int plusOffset = 10;

      if ( mHPPlus_mc != null )
      {
        // The bonus is right-aligned at x=0, so the main number is pushed left by the bonus width
        // plus 10. For example, a bonus 60 wide gives x = 0 − 60 − 10 = −70. Without a bonus it
        // returns to 0.
        mHP_mc.x = mHPPlus_mc.x - mHPPlus_mc.width - plusOffset;
      }
      else
      {
        mHP_mc.x = 0.0f;
      }
    }

		void Update( int hp, int plus, bool isMaxMode )
    {
      SetHPText( hp, isMaxMode );
      SetHPPlusText( plus, isMaxMode );

      // Layout runs after both texts are set, because it needs the bonus's current width or its
      // absence.
      Layout();
    }

    void SetHPText( int hp, bool isMaxMode )
    {
      // MAX mode's pink overrides the yellow-green used for an HP element correction. Otherwise
      // the number is cream.
      NumberStyle style = ( mSpecialInfo != null && mSpecialInfo.HasHPElementCorrection ? NumberStyle.YELLOW_GREEN100 : NumberStyle.CREAM100 );

      if ( isMaxMode )
      {
        style = NumberStyle.PURE_PINK100;
      }
      
      if ( mHP_mc == null || style != mHP_mc.Style )
      {
        RemoveHP();
        mHP_mc = AddBitmapText( 0.0f, 0.0f, style );
      }

      mHP_mc.String = hp.ToString();
    }

    void RemoveHP()
    {
      if ( mHP_mc != null )
      {
        mAsset_mc.removeChild( mHP_mc );
        mHP_mc.Destroy();
        mHP_mc = null;
      }
    }
		
    void SetHPPlusText( int plus, bool isMaxMode )
    {
			// A zero bonus removes its display, so Layout finds null and puts the HP number back
			// at x=0.
			if ( plus == 0 )
			{
        RemoveHPPlus();
				return;
			}
			
      NumberStyle style = NumberStyle.CREAM75;

      if ( isMaxMode )
      {
        style = NumberStyle.PURE_PINK75;
      }

      if ( mHPPlus_mc == null || style != mHPPlus_mc.Style )
      {
        RemoveHPPlus();
				// The bonus is drawn smaller (size 40) and 5 lower than the main number.
				mHPPlus_mc = AddBitmapText( 0.0f, 5.0f, style, 40 );
      }

			// For example, plus 3 is shown as "(+3)".
			mHPPlus_mc.String = string.Format( "(+{0})", plus );
    }

    void RemoveHPPlus()
    {
      if ( mHPPlus_mc != null )
      {
        mAsset_mc.removeChild( mHPPlus_mc );
        mHPPlus_mc.Destroy();
        mHPPlus_mc = null;
      }
    }

    BitmapFontDisplay AddBitmapText( float toX, float toY, NumberStyle style = NumberStyle.CREAM100, int size = 48 )
    {
      BitmapFontDisplay text_mc = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS, style, Common.Align.RIGHT );

			text_mc.Size = size;
      mAsset_mc.addChild( text_mc );
      text_mc.x = toX;
      text_mc.y = toY;
      
      return text_mc;
    }
  }
}
