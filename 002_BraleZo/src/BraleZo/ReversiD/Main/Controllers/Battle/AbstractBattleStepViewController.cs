/*
 * Base class for the screens in the battle flow. Its navigation bar style and title icon depend on
 * the area it holds: an event area gives the purple style and the EVENT icon, any other area gives
 * the PVE icon, and with no area the base choices apply. It also chains the steps that start a
 * quest battle: PvP is disconnected, a deck is chosen, then a helper, and the battle built from
 * these goes to BattleHelper.
 */
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    /// 戦闘プロセス画面ViewControllerの抽象クラス
    /// </summary>
    public abstract class AbstractBattleStepViewController : AppViewController
    {
        /// <summary>
        /// Set by subclasses. When it is null, both navigation-bar overrides fall back to the base
        /// class.
        /// </summary>
        protected ImmutableBattleAreaModel mArea;

        public AbstractBattleStepViewController(DisplayObjectContainer container)
            : base(container)
        {

        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            // Only event areas change the bar style. Non-event areas keep the base style, even
            // though the icon switches to PVE.
            if (mArea != null && mArea.IsEvent)
            {
                return NavigationBarStyle.PURPLE;
            }
            return base.PreferredNavigationBarStyle();
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            if (mArea == null)
            {
                return base.PreferredNavigationBarTitleIcon();
            }
            // A non-null area always yields one of two icons: EVENT for events and PVE otherwise.
            return mArea.IsEvent ? NavigationBarTitleIcon.EVENT : NavigationBarTitleIcon.PVE;
        }

        protected void PushSelectDeckViewController(ImmutableBattleAreaModel area, ImmutableBattleStageModel stage, ImmutableBonusListModel bonusList)
        {
            // PvP is disconnected before the deck screen is pushed.
            // AbstractEventDetailViewController reconnects it in Appear.
            DisconnectPvP();

            SelectBattleDeckViewController viewController = new SelectBattleDeckViewController(NavigationController.ContentView, true,
                null, Common.DeckType.NORMAL, area);
            // Choosing a deck moves on to the helper step, passing on the same area, stage and
            // bonus list.
            viewController.SelectDeckCallback = (deckList, deck) => {
                PushSelectHelperViewController(area, stage, deck, bonusList);
            };
            NavigationController.PushViewController(viewController);
        }

        protected void PushSelectHelperViewController(ImmutableBattleAreaModel area, ImmutableBattleStageModel stage, ImmutableCardDeckModel deck, ImmutableBonusListModel bonusList)
        {
            SelectHelperViewController viewController = new SelectHelperViewController(NavigationController.ContentView, area, helper => {
                // A null bonus list becomes a null list in the battle, rather than a member access
                // on null.
                ImmutableBattleModel battle = ImmutableBattleModel.Create(area, stage, deck, helper, bonusList == null ? null : bonusList.List);
                BattleHelper.MoveToQuestBattle(battle);
            });
            NavigationController.PushViewController(viewController);
        }
    }
}
