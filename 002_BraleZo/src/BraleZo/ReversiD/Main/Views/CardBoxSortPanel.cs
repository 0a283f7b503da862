/*
 * Sort-order panel: builds the shared background and the sort panel asset, wires one button per
 * sort order by its clip name, then highlights the button for the current sort. Picking a button
 * calls the select callback with that button's sort value.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
namespace BraleZo.ReversiD.Main.Views
{
    /**
	 * カードボックスビューの
	 * 並び替えボタン表示
	 */
    public class CardBoxSortPanel : CardBoxPanel
    {
        public CardBoxSortPanel(CardSort currentSort, Action<CardSort> selectCallback, Action closeCallback)
: 
base(closeCallback)
        {
            mSelectSortCallback = selectCallback;
            AddChildren();
            // Must follow AddChildren, because Select only reaches buttons already in mButtons.
            Select(currentSort);
        }
        public override void Destroy()
        {
            base.Destroy();
        }
        private void AddChildren()
        {
            // The background is added first so it lies beneath the panel asset.
            AddPanelBg();
            AddAsset(LinkageSWF.CreateMovieClip(Assets.LinkageSWF.PANEL_SORT_FILTER, "CardBoxSortPanel"));
            InitSortButton("gettime_btn", CardSort.GETTIME);
            InitSortButton("type_btn", CardSort.TYPE);
            InitSortButton("cost_btn", CardSort.COST);
            InitSortButton("rarity_btn", CardSort.RARITY);
            InitSortButton("lv_btn", CardSort.LEVEL);
            InitSortButton("atk_btn", CardSort.ATTACK);
            InitSortButton("hp_btn", CardSort.HP);
            InitSortButton("tribe_btn", CardSort.ELEMENT);
            // The two skill buttons map to SKILL1 and SKILL2.
            InitSortButton("skill_btn", CardSort.SKILL1);
            InitSortButton("comboSkill_btn", CardSort.SKILL2);
        }
    }
}
