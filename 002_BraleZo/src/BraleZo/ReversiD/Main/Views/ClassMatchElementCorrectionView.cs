/*
 * Shows six element correction coefficients, HP and attack for God, Evil and Dragon. Each is drawn
 * as an "x" mark plus a number inside its pair of named child clips of the asset. The colour
 * reflects the coefficient against 1: yellow above, sky blue below and silver at exactly 1.
 * AddValue runs once per coefficient from the constructor, and each call creates a fresh pair of
 * displays in the xBitmap and valueBitmap fields.
 */
using UnityEngine;
using System;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using UILabel = pumpkin.text.UITextField;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views {
public class ClassMatchElementCorrectionView : AppDisplayObjectContainer
{
	private IElementCorrection mElementCorrection;
	private BitmapFontDisplay xBitmap;
	private BitmapFontDisplay valueBitmap;

	public ClassMatchElementCorrectionView(MovieClip asset, IElementCorrection elementCorrection)
		: base(asset)
	{
		this.mElementCorrection = elementCorrection;
		AddChildren();
		Layout();
	}

	public override void Destroy()
	{
		xBitmap.Destroy();
		valueBitmap.Destroy();
		removeAllChildren ();
		base.Destroy();
	}

	protected override void Layout()
	{
		base.Layout();
	}

	private void AddChildren() {
		// Each call pairs the clip holding the "x" mark with the clip holding the value, for one
		// element and stat.
		AddValue ("GodHPx", "GodHP", mElementCorrection.GodHPCoefficient);
		AddValue ("GodATKx", "GodATK", mElementCorrection.GodAttackCoefficient);
		AddValue ("EvilHPx", "EvilHP", mElementCorrection.EvilHPCoefficient);
		AddValue ("EvilATKx", "EvilATK", mElementCorrection.EvilAttackCoefficient);
		AddValue ("DragonHPx", "DragonHP", mElementCorrection.DragonHPCoefficient);
		AddValue ("DragonATKx", "DragonATK", mElementCorrection.DragonAttackCoefficient);
	}

	private void AddValue(string xName, string valueName, float number) {
		MovieClip xMovieClip = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, xName); 
		MovieClip valueMovieClip = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, valueName); 

		// Exact comparison with 1 decides the colour. A coefficient of 1.2 is yellow, 0.8 is sky
		// blue, and only exactly 1 is silver.
		if (number > 1)
		{
			xBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.LEFT);
			valueBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.LEFT);
		}
		else if (number < 1)
		{
			xBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100, Align.LEFT);
			valueBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100i, Align.LEFT);
		}
		else
		{
			xBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SILVER100, Align.LEFT);
			valueBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SILVER100i, Align.LEFT);
		}

		// The "x" is drawn smaller (24) than the value (37) it precedes.
		xBitmap.Size = 24;
		xBitmap.String = "x";
		valueMovieClip.addChild(valueBitmap);
		valueBitmap.Size = 37;
		// "F" formats with the culture's default decimal digits. That is two under the invariant
		// culture, so 1.5 shows as "1.50".
		valueBitmap.String = number.ToString("F");
		xMovieClip.addChild(xBitmap);
	}
}
}
