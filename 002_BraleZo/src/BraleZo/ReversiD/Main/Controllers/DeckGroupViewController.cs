/*
 * Radio-button menu for choosing a deck group, with one row per valid deck type that
 * DeckGroupFactory derives from the given validator. Row positions in mDeckTypeList have to line
 * up with the menu info list, which is built from the same validator. Picking a row sets
 * ActiveDeckType. The info button on the right opens an alert with that deck type's rule text.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class DeckGroupViewController : RadioButtonMenuViewController
    {
        public DeckType ActiveDeckType { get; protected set; }
        public DeckValidator Validator { get; protected set; }

        /// <summary>
        /// Deck types in row order: index i is the type shown on row i.
        /// </summary>
        private List<DeckType> mDeckTypeList;
        
        public DeckGroupViewController(DisplayObjectContainer container_mc, DeckType activeDeckType, DeckValidator deckValidator) : base(container_mc)
        {
            Title = "デッキグループ";
            ActiveDeckType = activeDeckType;
            Validator = deckValidator;

            mDeckTypeList = DeckGroupFactory.CreateValidDeckTypeList(Validator);
            SelectMenuInfoList = DeckGroupFactory.CreateSelectMenuInfoList(ActiveDeckType, Validator);

            FooterType = SelectMenuFooterType.COMPLETE;
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            // The row index picks the deck type before the base handles the selection.
            ActiveDeckType = mDeckTypeList[cell.Index];
            base.OnSelectMenuCell(cell);
        }

        protected override void OnSelectRightIconButton(SelectMenuCell sender)
        {
            // The validator is read directly here, so showing rules needs a non-null Validator.
            DeckType deckType = mDeckTypeList[sender.Index];
            CardDeckListModel deckListModel = Validator.GetDeckListModel(deckType);
            // No alert is shown when the validator has no deck list model for this type.
            if (deckListModel != null)
            {
                AlertsFactory.CreateDeckRule(mView_mc.stage, deckListModel.Info.Type, deckListModel.Info.RegulationText);
            }
            base.OnSelectRightIconButton(sender);
        }
        
        protected override void OnSelectReset()
        {
            base.OnSelectReset();
        }

        protected override void OnSelectComplete()
        {
            base.OnSelectComplete();
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell(index, reuseCell);
        }
        
        protected override DisplayObject CreateTitleIconAt(int index)
        {
            return SelectMenuIconFactory.DeckTypeAt(mDeckTypeList[index]);
        }

        protected override MovieClip CreateRightIconButtonAtIndex(int index)
        {
            return SelectMenuIconFactory.Info();
        }
    }
}
