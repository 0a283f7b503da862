/*
 * Shows a centred "REMOVING:n%" label while caches are being cleared. The caller sets Progress as
 * the work advances.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;

public class CacheRemovingView : AppDisplayObjectContainer
{
	private UnityTTFBitmapTextField mText;
	private float progress;
	
	public CacheRemovingView ()
	{
		this.progress = 0;
		
		TextFormat f = new TextFormat ();
		f.size = 30;
		f.color = ColorUtils.HexToColor (0xCCCCCC);
		f.font = BraleZo.ReversiD.Common.ReversidText.FONT_GOTHIC;
		f.align = TextFieldAlign.CENTER;
		
		mText = BraleZo.ReversiD.Common.ReversidText.CreateField(f);
		mText.width = 600;
		
		this.AddAsset ();
		
		this.mAsset_mc.addChild (mText);
		
		this.Layout ();
	}
	
	public float Progress {
		set {
			// The label is redrawn only when the integer part changes. For example, 12.3 to 12.9
			// leaves it unchanged, while 12.9 to 13.1 shows 13%. Values below 1 never replace the
			// initial text.
			if ((int)this.progress != (int)value) {
				this.progress = value;
				mText.text = "REMOVING:" + progress.ToString ("F0") + "%";
			}
		}
	}
	
	protected override void Layout ()
	{
		base.Layout ();
		
		mText.y = LayoutUtils.STAGE_H * 0.5f + mText.height * 0.5f;
		// The field is fixed at 600 wide, so x = (STAGE_W - 600) / 2 centres it horizontally.
		mText.x = LayoutUtils.STAGE_W * 0.5f - mText.width * 0.5f;
	}
}
