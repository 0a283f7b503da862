/*
 * Keeps a chosen max cost and a chosen deck master behind a menu that has one plain row per title
 * in DeckAssistFactory.TITLE_LIST. Every override maps a row index to an assist type through
 * DeckAssistFactory.ASSIST_TYPE_LIST, so that list and TITLE_LIST have to stay in the same order.
 * Picking a row hides this view and opens a child menu for that type on the same container. When
 * the child completes, its callback copies the child's choice back, destroys the child, shows this
 * view again and reloads the cells so the right-hand icons match the new values. Reset clears both
 * values to their unset states.
 */
using System.Linq;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class DeckAssistTopMenuViewController : SelectMenuViewController
    {
        /// <summary>
        /// The selected max cost. A value of zero or less counts as unset, so the cost row then
        /// shows no right icon.
        /// </summary>
        public int ActiveCost { get; private set; }
        /// <summary>
        /// The selected deck master. DeckMaster.UNKNOWN counts as unset.
        /// </summary>
        public DeckMaster ActiveDeckMaster { get; private set; }

        /// <summary>
        /// The child menu now shown for one assist type, or null when none is open. Back and
        /// Destroy use it to tear the child down.
        /// </summary>
        private SelectMenuViewController mDeckAssistMenuViewController;
        /// <summary>
        /// Used only to supply the full card list to the deck master child menu. It may be null.
        /// </summary>
        private DeckValidator mDeckValidator;
        
        public DeckAssistTopMenuViewController(DisplayObjectContainer container_mc, int customCost, DeckMaster customDeckMaster, DeckValidator deckValidator) : base(container_mc)
        {
            Title = "デッキアシスト";
            ActiveCost = customCost;
            ActiveDeckMaster = customDeckMaster;
            mDeckValidator = deckValidator;

            SelectMenuInfoList = CreateSelectMenuList();
            
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }
        
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Destroy()
        {
            // Any open child menu is torn down before the base destroy, so it does not stay on the
            // shared container.
            DestroyDeckAssistMenuViewController();
            base.Destroy();
        }

        protected override void OnSelectReset()
        {
            // Both values go back to the unset states that GetRightIconsCountAtIndex checks. This
            // happens before the base handles the reset.
            ActiveCost = 0;
            ActiveDeckMaster = DeckMaster.UNKNOWN;
            base.OnSelectReset();
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            // The child for this row's assist type is opened before the base selection handling
            // runs.
            PresentDeckAssistMenuViewController(cell.Index);
            base.OnSelectMenuCell(cell);
        }

        /// <summary>
        /// Returns 1 when the row's value is set and 0 otherwise. For example, ActiveCost 0 gives
        /// 0, and a deck master other than UNKNOWN gives 1.
        /// </summary>
        protected override int GetRightIconsCountAtIndex(int index)
        {
            DeckAssistType type = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch (type)
            {
                case DeckAssistType.MAX_COST:
                    return ActiveCost <= 0 ? 0 : 1;
                case DeckAssistType.DECK_MASTER:
                    return ActiveDeckMaster == DeckMaster.UNKNOWN ? 0 : 1;
                default:
                    UnityEngine.Debug.LogError($"Invalid index = {index}");
                    return 0;
            }
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            DeckAssistType type = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch (type)
            {
                case DeckAssistType.MAX_COST:
                    return SelectMenuIconFactory.MaxCost();
                case DeckAssistType.DECK_MASTER:
                    return SelectMenuIconFactory.DeckMaster();
                default:
                    UnityEngine.Debug.LogError($"Invalid index = {index}");
                    return null;
            }
        }
        
        protected override List<DisplayObject> CreateRightIconListAtIndex(int index)
        {
            // The count decides whether an icon is built, so the list holds at most one icon and
            // stays in step with GetRightIconsCountAtIndex.
            int count = GetRightIconsCountAtIndex(index);
            var iconList = new List<DisplayObject>();

            DeckAssistType type = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch (type)
            {
                case DeckAssistType.MAX_COST:
                    if (0 < count)
                    {
                        iconList.Add(SelectMenuIconFactory.CostBy(ActiveCost));
                    }
                    break;
                case DeckAssistType.DECK_MASTER:
                    if (0 < count)
                    {
                        iconList.Add(IconFactory.CreateDeckMaster(ActiveDeckMaster));
                    }
                    break;
                default:
                    UnityEngine.Debug.LogError($"Invalid index = {index}");
                    break;
            }

            return iconList;
        }

        //----------------------------------------------------------------------

        private void PresentDeckAssistMenuViewController(int index)
        {
            // This menu is hidden while the child uses the same container. Back makes it visible
            // again.
            mView_mc.visible = false;

            DeckAssistType type = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch (type)
            {
                case DeckAssistType.MAX_COST:
                    PresentCost();
                    break;
                case DeckAssistType.DECK_MASTER:
                    PresentDeckMaster();
                    break;
                default:
                    UnityEngine.Debug.LogError($"Invalid index = {index}");
                    break;
            }
        }

        private void PresentCost()
        {
            // The child offers DeckAssistFactory.COST_LIST and starts from the current ActiveCost.
            var controller = new DeckAssistCostMenuViewController(mContainer_mc, DeckAssistFactory.COST_LIST, ActiveCost);
            mDeckAssistMenuViewController = controller;
            controller.CanSkipLoadAssets = true;
            controller.Appear(true);
            // On completion the child's cost replaces ActiveCost, then Back destroys the child and
            // refreshes the rows.
            controller.CompleteCallback = () => {
                ActiveCost = controller.ActiveCost;
                Back();
            };
        }

        private void PresentDeckMaster()
        {
            // Without a validator the child receives null in place of the validator's full card
            // list.
            var controller = new DeckAssistDeckMasterMenuViewController(mContainer_mc, DeckAssistFactory.DECK_MASTER_LIST, ActiveDeckMaster,
                                                                        mDeckValidator != null ? mDeckValidator.GetAllCardList() : null);
            mDeckAssistMenuViewController = controller;
            controller.CanSkipLoadAssets = true;
            controller.Appear(true);
            // On completion the child's deck master replaces ActiveDeckMaster, then Back closes
            // the child.
            controller.CompleteCallback = () => {
                ActiveDeckMaster = controller.ActiveDeckMaster;
                Back();
            };
        }

        /// <summary>
        /// The child is destroyed before this view is shown and its cells reloaded, so the reload
        /// reads the value the completion callback just stored.
        /// </summary>
        private void Back()
        {
            DestroyDeckAssistMenuViewController();
            mView_mc.visible = true;
            ReloadVisibleCells();
        }
        
        //----------------------------------------------------------------------
        
        private void DestroyDeckAssistMenuViewController()
        {
            // The null check, together with clearing the field afterwards, lets Back and then
            // Destroy both call this without disposing the same child twice.
            if(mDeckAssistMenuViewController != null)
            {
                mDeckAssistMenuViewController.Disappear(true);
                mDeckAssistMenuViewController.Destroy();
                mDeckAssistMenuViewController = null;
            }
        }
                
        private List<ISelectMenuInfo> CreateSelectMenuList()
        {
            // Each title becomes one non-checkable row. The row's index later picks its assist
            // type from ASSIST_TYPE_LIST.
            var list = DeckAssistFactory.TITLE_LIST.Select(title => {
                var info = new SelectMenuInfo(title, CheckableType.UNKNOWN);
                return info;
            }).Cast<ISelectMenuInfo>().ToList();
            return list;
        }
    }
}
