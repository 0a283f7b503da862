/*
 * Sort-order picker built on CardBoxPanel. The constructor adds the background and the sort/filter
 * asset, then wires one button per CardSort value. It finishes by highlighting the current sort.
 */
using System;

using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardBoxSortPanel : CardBoxPanel
	{
		private Action<CardSort> mSelectCallback;
		
		public CardBoxSortPanel(CardSort currentSort, Action<CardSort> selectCallback, Action closeCallback) : base(closeCallback)
		{
			mSelectCallback = selectCallback;
			AddChildren();
			
			Select(currentSort);
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}

		private void AddChildren()
		{
			AddPanelBg();
			AddAsset(LinkageSWF.PanelSortFilter("CardBoxSortPanel"));
	
			// Each name must match a child clip in the asset. The CardSort stored as the button's
			// Tag is what Select compares against.
			InitButton("gettime_btn", CardSort.GETTIME);
			InitButton("type_btn",    CardSort.TYPE	 );
			InitButton("cost_btn",    CardSort.COST	 );
			InitButton("rarity_btn",  CardSort.RARITY	 );
			InitButton("lv_btn",      CardSort.LEVEL	 );
			InitButton("atk_btn",     CardSort.ATTACK	 );
			InitButton("hp_btn",      CardSort.HP		 );
			InitButton("tribe_btn",   CardSort.ELEMENT	 );
			InitButton("skill_btn",   CardSort.SKILL1	 );
			InitButton("comboSkill_btn",  CardSort.SKILL2);
		}
		
		/// <summary>
		/// A click only reports the captured sort to the select callback. The panel does not run
		/// Select again itself, so the highlight stays as it was until the panel is rebuilt.
		/// </summary>
		private void InitButton(string btnName, CardSort sort)
		{
			var button = CreateButton(mAsset_mc, btnName, (UIButton sender) => {
				mSelectCallback(sort);
			});
			
			button.Tag = sort;
			button.EnabledFrame = true;
		}
	}
}
