/*
 * Builds the bottom tab bar with one TabButton per TabContent value except UNKNOWN, placed left to
 * right, plus a back button that reports UNKNOWN through the select callback. Selecting a tab
 * resets every button, marks only the chosen one and, unless suppressed, forwards the tab to the
 * callback. Backable slides the back button in, shifts the tab row right by its width and shrinks
 * the buttons, reversing all of it when turned off. Highlights on five tabs follow
 * MenuHighlightScheduler, which the constructor subscribes to and Destroy unsubscribes from.
 */
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Events;
using UnityEngine;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views
{
    public class MainTabBar : AppDisplayObjectContainer
    {
        public TabContent SelectedTabContent { get; private set; }

        /// <summary>
        /// Reads and writes the asset's visibility directly; Locked also treats a hidden bar as
        /// locked.
        /// </summary>
        public bool Hidden
        {
            get { return !mAsset_mc.visible;}
            set { mAsset_mc.visible = !value;}
        }

        public bool Backable 
        { 
            get { return mBackable; } 
            set 
            {
                // Skipping unchanged values avoids restarting the tweens; the constructor's
                // Backable = false returns here because mBackable starts false, and Layout instead
                // places the back button off-screen.
                if (mBackable == value) return;
                mBackable = value;

                var tDuration = 0.1f;
                // With a back button 100 wide: turning off moves it to x -100 and the tabs to 0;
                // turning on moves it to 0 and the tabs to 100.
                var toBackX = !mBackable ? -mBackButton.Asset.width : 0;
                var toContentX = !mBackable ? 0 : mBackButton.Asset.width;

                MoveTo(mBackButton.Asset, toBackX, 0, tDuration, 0f, true, "easeOutExpo");
                MoveTo(mTabBarContainer_mc, toContentX, 0, tDuration, 0f, true, "easeOutExpo");

                if (mBackable) 
                {
                    foreach(var button in mTabButtons.Values)
                    {
                        button.ScaleToSmall(tDuration);
                    }
                }
                else
                {
                    foreach(var button in mTabButtons.Values)
                    {
                        button.ScaleToLarge(tDuration);
                    }
                }
            }
        }

        public bool Locked {
            get {return Hidden || mLocked;}
        }

        public Rect BattleTabRect {
            get {
                var tButton = mTabButtons[TabContent.PVP_BATTLE];
                // Bounds are measured against the stage, so they are in stage coordinates rather
                // than the bar's own.
                return tButton.GetBounds(stage);
            }
        }

        public MainTabBar(Action<TabContent> selectedCallback)
        {
            // Holds every enum value including UNKNOWN; each loop over it skips UNKNOWN because no
            // button exists for that value.
            mTabContents = System.Enum.GetValues (typeof(TabContent));

            MenuHighlightScheduler.RegisterEvent(OnMenuHighlightEvent);
            mSelectCallback = selectedCallback;
            AddChildren();

            Backable = false;
            Layout();
            CheckHighlights();
        }

        public override void Destroy ()
        {
            base.Destroy ();

            // Because mTabContents is set to null here, a second Destroy skips destroying the
            // buttons again.
            if (mTabContents != null) 
            {
                foreach (var tButton in mTabButtons.Values) 
                {
                    tButton.Destroy ();
                }
                mTabContents = null;
            }

            MenuHighlightScheduler.UnregisterEvent(OnMenuHighlightEvent);
        }

        public void Select(TabContent newContent, bool requiredCallback = true)
        {
            // Select(UNKNOWN) is allowed: the loop skips it, so every button ends up unselected.
            SelectedTabContent = newContent;

            foreach (TabContent tab in mTabContents)
            {
                if (tab == TabContent.UNKNOWN) continue;
                var tButton = mTabButtons[tab];
                tButton.ResetState();
                tButton.Selected = (tab == SelectedTabContent);
            }

            if (requiredCallback) mSelectCallback(SelectedTabContent);
        }

        /// <summary>
        /// Unlocks and shows the bar, leaving only the given tab enabled.
        /// </summary>
        public void Indicate(TabContent tab)
        {
            Lock(false);
            Hidden = false;
            UsableTabs(tab);
        }

        public void UsableAllTabs()
        {
            foreach (TabContent tab in mTabContents)
            {
                if (tab == TabContent.UNKNOWN) continue;
                var tTabButton = mTabButtons[tab];
                tTabButton.Enabled = true;
            }
        }

        /// <summary>
        /// Every button is disabled first, so a null or empty argument leaves all tabs disabled;
        /// passing UNKNOWN would throw at the lookup.
        /// </summary>
        public void UsableTabs(params TabContent[] tabContents)
        {
            foreach (TabContent tab in mTabContents)
            {
                if (tab == TabContent.UNKNOWN) continue;
                var tTabButton = mTabButtons[tab];
                tTabButton.Enabled = false;
            }

            if (tabContents == null) return;

            foreach (var tab in tabContents)
            {
                var tTabButton = mTabButtons[tab];
                tTabButton.Enabled = true;
            }
        }

        public override void Lock(bool isLock = true)
        {
            foreach (TabContent tab in mTabContents)
            {
                if (tab == TabContent.UNKNOWN) continue;
                var tButton = mTabButtons[tab];
                tButton.Lock(isLock);
            }
            mLocked = isLock;
        }

        public void HideAllLiliaNavIcons()
        {
            foreach (TabContent tab in mTabContents)
            {
                if (tab == TabContent.UNKNOWN) continue;
                LiliaNavIconEnabledAt(tab, false);
            }
        }

        public void LiliaNavIconEnabledAt(TabContent tabContent, bool enabled)
        {
            var tButton = mTabButtons[tabContent];
            tButton.LiliaIconEnabled = enabled;
        }

        protected override void Layout()
        {
            base.Layout();

            // The asset is stretched to the screen width and scaleY copies scaleX to keep its
            // aspect; with scaleX 0.5, y = STAGE_H - 89.5.
            LayoutUtils.FitToStageWidth(mAsset_mc);
            mAsset_mc.width = Screen.width;
            mAsset_mc.scaleY = mAsset_mc.scaleX;
            y = (LayoutUtils.STAGE_H - 179.0f * mAsset_mc.scaleX);

            // Starts the back button just left of the visible area, matching the non-backable
            // position the Backable setter tweens to.
            mBack_btn.x = -mBack_btn.width;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, "TabBar"));
            AddBackButton();
            AddTabButtons();
        }

        private void AddBackButton()
        {
            mBack_btn = LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, "TabBarBackButton");
            mAsset_mc.addChild(mBack_btn);
            // The back button reports UNKNOWN without changing SelectedTabContent or any button
            // state.
            mBackButton = new UIShiftDownButton(mBack_btn, (sender)=>{
                mSelectCallback(TabContent.UNKNOWN);
            });
        }

        private void AddTabButtons()
        {
            mTabBarContainer_mc = new AppDisplayObjectContainer();
            mAsset_mc.addChild(mTabBarContainer_mc);

            var tX = 0f;
            var tY = 0f;
            mTabButtons = new Dictionary<TabContent, TabButton> ();
            foreach (TabContent tab in mTabContents)
            {
                if (tab == TabContent.UNKNOWN) continue;

                // The linkage name comes from the upper-cased enum name, so PVP_BATTLE loads
                // "TAB_PVP_BATTLE".
                var tLinkage = "TAB_" + tab.ToString().ToUpper();
				var tClip = LinkageSWF.CreateMovieClip (LinkageSWF.TAB_BAR, tLinkage);
                // The handler reads the tab from the sender and selects it with the callback
                // enabled.
                var tButton = new TabButton(tab, tClip , (sender)=> {
                    var tNewContent = sender.TabContent;
                    Select(tNewContent);
                });
                tButton.x = tX;
                tButton.SetX(tX, tY);
                // With a button 120 wide, tX advances by 120 and tY by about 107.3 for the next
                // button.
                tX += tButton.width;
                tY += tButton.width * 0.89411765f; // SWFの比率に合わせる

                mTabBarContainer_mc.addChild(tButton);
                mTabButtons.Add (tab, tButton);
            }
        }

        private void OnMenuHighlightEvent(object sender, MenuHighlightEventArgs args)
        {
            CheckHighlights();
        }

        private void CheckHighlights()
        {
            // Only these five tabs have highlights; the others are left unchanged.
            var tButton = mTabButtons[TabContent.CARD_BOX];
            tButton.UpdateHighlight(MenuHighlightScheduler.TabCardBoxEnabled);

            tButton = mTabButtons[TabContent.SHOP];
            tButton.UpdateHighlight(MenuHighlightScheduler.TabShopEnabled);

            tButton = mTabButtons[TabContent.PVP_BATTLE];
            tButton.UpdateHighlight(MenuHighlightScheduler.TabBattleEnabled);

            tButton = mTabButtons[TabContent.GACHA];
            tButton.UpdateHighlight(MenuHighlightScheduler.TabGachaEnabled);

            tButton = mTabButtons[TabContent.MENU];
            tButton.UpdateHighlight(MenuHighlightScheduler.TabMenuEnabled);
        }

        private MovieClip mBack_btn;
        private Action<TabContent> mSelectCallback;
        private Dictionary<TabContent, TabButton> mTabButtons;
        /// <summary>
        /// Keeps all TabContent values, including UNKNOWN, as the iteration order for every loop
        /// over the buttons.
        /// </summary>
        private Array mTabContents;
        private UIShiftDownButton mBackButton;
        private bool mLocked;
        private bool mBackable;
        private AppDisplayObjectContainer mTabBarContainer_mc;
    }
}
