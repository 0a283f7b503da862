/*
 * Base for card box pop-up panels: a dimmed background that closes the panel on click, plus
 * buttons built from named clips in the panel asset. Subclasses set the sort or filter callback,
 * call AddPanelBg before adding their asset, and create buttons through InitSortButton or
 * InitFilterButton, which tag each button with its value. Select then highlights the button whose
 * tag matches. ResizeToRect must run after the asset exists, since it scales and centers that
 * asset.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	/**
	 * カードボックスビューの機能ボタン表示
	 */
    public class CardBoxPanel : AppDisplayObjectContainer
    {
        public CardBoxPanel(Action closeCallback)
        {
            mCloseCallback = closeCallback;
        }
        public override void Destroy()
        {
            RemovePanelBg();
            foreach (var button in mButtons)
            {
                button.Destroy();
            }
            mButtons = null;
            base.Destroy();
        }
        public void ResizeToRect(Rect rect)
        {
            // The asset is scaled from a 1024-wide design: a rect 512 wide gives 0.5, then the
            // asset is centered on the stage horizontally and within the rect vertically.
            float scale = rect.width / 1024f;
            Scale(mAsset_mc, scale);
            mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
            mAsset_mc.y = rect.y + (rect.height - mAsset_mc.height) * 0.5f;
        }

        /// <summary>
        /// Each subclass sets the one it uses; the button lambdas call it at click time.
        /// </summary>
        protected Action<CardSort> mSelectSortCallback;
        protected Action<CardFilter> mSelectFilterCallback;
        /// <summary>
        /// Holds every button made through CreateButton so Destroy can destroy them all.
        /// </summary>
        protected List<UIButton> mButtons = new List<UIButton>();
        private BackgroundView mPanelBg_mc;
        private Action mCloseCallback;
        protected UIButton CreateButton(DisplayObjectContainer container, string btnName, Action<UIButton> callback)
        {
            var mc = AsMovieClip(container, btnName);
            var btn = new UIButton(mc, callback, null);
            btn.PressedColor = Color.white;
            mButtons.Add(btn);
            return btn;
        }

        protected void Select(object tag)
        {
            foreach (var btn in mButtons)
            {
                // Tags are compared by their string form, so the passed value matches the enum
                // stored in Tag; every other button is deselected.
                btn.Selected = (btn.Tag.ToString() == tag.ToString());
            }
        }
        protected void InitSortButton(string btnName, CardSort sort)
        {
            var btn = CreateButton(mAsset_mc, btnName, (sender) => { mSelectSortCallback(sort); });
            btn.Tag = sort;
            btn.EnabledFrame = true;
        }
        protected void InitFilterButton(MovieClip container_mc, string btnName, CardFilter filter, bool buttonEnabled=true)
        {
            var btn = CreateButton(container_mc, btnName, (sender) => { mSelectFilterCallback(filter); });
            btn.Tag = filter;
            btn.EnabledFrame = true;
            // A disabled filter button is hidden but stays in mButtons, so Select and Destroy
            // still reach it.
            if(!buttonEnabled)
            {
                btn.Visible = false;
            }
        }
        protected void AddPanelBg()
        {
            // The background is created at most once per panel.
            if (mPanelBg_mc != null)
            {
                return;
            }
            mPanelBg_mc = new BackgroundView(0.8f, true);
            base.addChild(mPanelBg_mc);
            // A click anywhere on the background runs the close callback; CardBoxView passes one
            // that removes the panel.
            mPanelBg_mc.addEventListener(MouseEvent.CLICK, (e) =>
			{
                mCloseCallback();
            });
        }
        private void RemovePanelBg()
        {
            if (mPanelBg_mc != null)
            {
                mPanelBg_mc.Destroy();
                base.removeChild(mPanelBg_mc);
                mPanelBg_mc = null;
            }
        }
    }
}
