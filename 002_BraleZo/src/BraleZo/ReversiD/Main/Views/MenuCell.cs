/*
 * Shows one menu entry as a tappable cell. Update swaps in a label clip chosen by the entry's
 * string, enables or disables the whole-cell button by the Content key, and shows or removes a
 * "new" badge. The asset starts as an empty MovieClip that only holds the label and badge, so its
 * size comes from what Update adds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class MenuCell : AbstractCell
	{
		public static readonly Vector2 CELL_SIZE  = new Vector2(967.0f, 185.0f);
		public static readonly Vector2 BORDER_SIZE = new Vector2(767.0f, 60.0f);

		private UIShiftDownButton mButton; 
		private MovieClip         mLabel_mc;
		private DisplayObjectContainer mFlag_mc;
		public KeyValuePair<Content, string> Menu {get; private set;}

		public MenuCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
		{
			AddChildren();
			Layout();
		} 
		
		public override void Destroy()
		{
			mButton.Destroy();
			base.Destroy();
		}		
		
		/// <summary>
		/// REWARD entries still get their label, but the button is disabled; every other key
		/// enables it. The badge is handled after the label so its x uses the asset width including
		/// the new label, e.g. 40 in from the right edge and 10 above the top.
		/// </summary>
		public void Update(KeyValuePair<Content,string> menu, bool isNew = false)
		{
			Menu = menu;
			switch (Menu.Key)
			{
			case Content.REWARD:
				AddLabel(menu.Value);
				mButton.Enabled = false;
				break;
			default:
				AddLabel(menu.Value);
				mButton.Enabled = true;
				break;
			}
			if (isNew) AddNewIcon();
			else       RemoveFlag();
		}
		
		private void AddChildren()
		{
			AddAsset(new MovieClip());
			InitButton();
		}
		
		private void AddLabel(string linkage)
		{
			RemoveLabel();
			mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MENU, linkage);
			mAsset_mc.addChild(mLabel_mc);
		}
		
		private void AddNewIcon()
		{
			RemoveFlag();
			mFlag_mc = new NewIcon(NewIconType.CELL, true);
            mFlag_mc.x = mAsset_mc.width - mFlag_mc.width - 40.0f;
            mFlag_mc.y = -10.0f;
			mAsset_mc.addChild(mFlag_mc);
		}
		
		private void RemoveLabel()
		{
			if (null == mLabel_mc) return;
			mAsset_mc.removeChild(mLabel_mc);
			mLabel_mc = null;
		}
		
		private void RemoveFlag()
		{
			if (null == mFlag_mc) return;

			mAsset_mc.removeChild(mFlag_mc);
			mFlag_mc = null;
		}
		
		private void InitButton()
		{
			// The button wraps the whole asset clip, so a tap anywhere on it reports this cell
			// through SelectPositive.
			mButton          = new UIShiftDownButton(mAsset_mc, (sender) =>  SelectPositive());
			mButton.DisabledColor = Color.white;
		}
	}	
}
