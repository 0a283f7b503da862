/*
 * Close-only menu of actions on a deck. Each row carries a destination content, and that content
 * decides the row's icon. A deck that is an IStockDeck gets only the name-edit row. Other decks
 * also get save, restore and clear rows, each enabled from the deck's state or from the stock
 * status.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class DeckMenuViewController : SelectMenuViewController{
        /**
         * コンストラクタ
         */
        public DeckMenuViewController(DisplayObjectContainer container_mc, ICardDeck targetDeck, StockDeckStatusModel stockDeckStatus = null) : base(container_mc)
        {
            Title = "デッキメニュー";
            //set
            SelectMenuInfoList = CreateList(targetDeck, stockDeckStatus);
            FooterType = SelectMenuFooterType.CLOSE;
        }
              
        //-----overrides
        protected override void OnSelectMenuCell(SelectMenuCell cell){
            base.OnSelectMenuCell (cell);
        }
        protected override DisplayObject DelegateCreateCell(int index, object reuseCell){
            return base.DelegateCreateCell (index, reuseCell);
        }
        protected override DisplayObject CreateTitleIconAt(int index)
        {
            ISelectMenuInfo info = SelectMenuInfoList[index];
            // Icons are chosen from each row's DestinationContent rather than its position, so
            // they stay correct when a stock deck's list is cut short.
            switch (info.DestinationContent) {
                case Content.DECK_CHANGE_NAME:
                    return SelectMenuIconFactory.DeckMenuEdit();
                case Content.DECK_SAVE:
                    return SelectMenuIconFactory.DeckMenuSave();
                case Content.DECK_RESTORE:
                    return SelectMenuIconFactory.DeckMenuRestore();
                case Content.DECK_CLEAR:
                    return SelectMenuIconFactory.DeckMenuClear();
                default:
                    UnityEngine.Debug.LogError ("Invalid index >> "+index);
                    return null;
            }
        }

        //----------------------------------------------------------------------

        private List<ISelectMenuInfo> CreateList(ICardDeck targetDeck, StockDeckStatusModel stockDeckStatus){
            var list = new List<ISelectMenuInfo>();
            var info = new SelectMenuInfo("デッキ名編集", CheckableType.UNKNOWN);
            // Name editing is disabled for an empty deck.
            info.ButtonEnabled = !targetDeck.IsEmpty();
            info.DestinationContent = Content.DECK_CHANGE_NAME;
            list.Add(info);
            // A stock deck stops after the first row, so its list has exactly one entry.
            if (targetDeck is IStockDeck) {
                return list;
            }
            info = new SelectMenuInfo("デッキ倉庫に保存", CheckableType.UNKNOWN);
            // Saving to stock is enabled only when the deck reports itself usable.
            info.ButtonEnabled = targetDeck.Usable();
            info.DestinationContent = Content.DECK_SAVE;
            list.Add(info);
            info = new SelectMenuInfo("デッキ倉庫から読込", CheckableType.UNKNOWN);
            info.DestinationContent = Content.DECK_RESTORE;
            // With no stock status the restore row stays enabled. Otherwise it is disabled when
            // the stock is empty.
            info.ButtonEnabled = stockDeckStatus != null ? !stockDeckStatus.IsStockEmpty : true;
            list.Add(info);
            info = new SelectMenuInfo("デッキクリア", CheckableType.UNKNOWN);
            // Clearing is enabled only when the deck reports itself removable.
            info.ButtonEnabled = targetDeck.Removable();
            info.DestinationContent = Content.DECK_CLEAR;
            list.Add(info);
            return list;
        }
    }
}
