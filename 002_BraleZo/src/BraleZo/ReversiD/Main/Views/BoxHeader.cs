/*
 * Builds a header bar from the "BoxHeader" clip, with a count label on the left and named icon
 * buttons on the right. The label is created on the first UpdateLeftLabel call. Each button is
 * added once by name. Later updates change its text or highlight, stretch its hit area to the
 * button's width, and then realign every button from the right edge. Layout scales the whole
 * header by LayoutUtils.SCALE_X, so the reported height is the design height times scaleX. Destroy
 * removes the label and buttons before the base teardown.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using System.Collections.Generic;
using BraleZo.ReversiD.Views;
using System;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views
{
    public class BoxHeader : AppDisplayObjectContainer
    {
        /// <summary>
        /// Height of the bar in design units, without its shadow.
        /// </summary>
        private const float PSD_HEIGHT = 78.0f;

        private const string FILTER_BUTTON = "Filter";
        private const string SORT_BUTTON = "Sort";
        private const string ASSIST_BUTTON = "Assist";

        private BitmapFontDisplay mLeftText;

        /// <summary>
        /// Keeps the order in which buttons were added, which AlignRightButtons walks; the
        /// dictionary alone gives no order.
        /// </summary>
        private List<string> mRightButtonNames = new List<string>();
        private Dictionary<string, CardBoxHeaderIconButton> mRightButtons = new Dictionary<string, CardBoxHeaderIconButton>();

        public BoxHeader()
        {
            MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BoxHeader");
            AddAsset(mc);
            Layout();
        }

        public override void Destroy()
        {
            RemoveLeftLabel();
            RemoveRightButtons();
            base.Destroy();
        }

        public float HeightExludeShadow
        {
            // For example, with scaleX 0.75 the height is 78 * 0.75 = 58.5.
            get { return PSD_HEIGHT * scaleX; }
        }

        public void UpdateLeftLabel(int num, int maxNum)
        {
            AddLeftText();
            // Formats as count over max, e.g. 12 and 30 give "12/30".
            mLeftText.String = num + "/" + maxNum;
        }

        public void AddFilterButton(Action callback)
        {
            AddRightButton(FILTER_BUTTON, callback);
            UpdateRightButton(FILTER_BUTTON, "絞込み", false);
        }

        public void UpdateFilterButton(bool filtered)
        {
            // A null text keeps the current label and only toggles the highlight.
            UpdateRightButton(FILTER_BUTTON, null, filtered);
        }

        public void AddSortButton(Action callback)
        {
            // No label is set here, so this button is not aligned until UpdateSortButton runs.
            AddRightButton(SORT_BUTTON, callback);
        }

        public void UpdateSortButton(string sortLabel)
        {
            UpdateRightButton(SORT_BUTTON, sortLabel, false);
        }

        public void AddAssistButton(Action callback)
        {
            AddRightButton(ASSIST_BUTTON, callback);
            UpdateRightButton(ASSIST_BUTTON, "アシスト", false);
        }

        public void UpdateAssistButton(bool assisted)
        {
            UpdateRightButton(ASSIST_BUTTON, null, assisted);
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(this, LayoutUtils.SCALE_X);
        }

        private void AddLeftText()
        {
            if (mLeftText == null)
            {
                mLeftText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BEIGE100, Align.LEFT, 1f);
                mAsset_mc.addChild(mLeftText);
                mLeftText.x = 92;
                mLeftText.y = 25;
                mLeftText.Size = 36;
            }
        }

        private void RemoveLeftLabel()
        {
            if (mLeftText != null)
            {
                mLeftText.Destroy();
                base.removeChild(mLeftText);
                mLeftText = null;
            }
        }

        private void AddRightButton(string btnName, Action callback)
        {
            // A repeated name logs a warning and is ignored, so the first callback stays in place.
            if (mRightButtonNames.Contains(btnName))
            {
                Debug.LogWarning(btnName + "ボタン追加済み");
                return;
            }
            MovieClip main_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BoxHeaderButton");
            MovieClip icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "Icon_" + btnName);
            icon_mc.name = "icon_mc";
            main_mc.addChild(icon_mc);
            var button = new CardBoxHeaderIconButton(main_mc, delegate (CardBoxHeaderIconButton b)
            {
                // Wraps the callback so that a null callback is allowed.
                if (callback != null) callback();
            });
            mAsset_mc.addChild(button);
            button.y = 17;
            mRightButtonNames.Add(btnName);
            mRightButtons[btnName] = button;
        }

        private void UpdateRightButton(string btnName, string btnText, bool isHighlight)
        {
            CardBoxHeaderIconButton btn;
            // Names that were never added are ignored without a message.
            if (mRightButtons.TryGetValue(btnName, out btn))
            {
                // A null btnText keeps the current text.
                btn.Text = btnText ?? btn.Text;
                MovieClip hitarea_mc = AppDisplayObjectContainer.AsMovieClip(btn.Asset, "hitarea_mc");
                // Resizes the hit area to the width after the text change.
                hitarea_mc.width = btn.ButtonWidth;
                btn.Highlight(isHighlight);
                AlignRightButtons();
            }
        }

        private void AlignRightButtons()
        {
            // Starts at the 1024 design width and walks the list backwards, so the last added
            // button ends up rightmost, with a 20-unit gap. E.g. widths 100 (first) and 80
            // (second): the second goes to 1024 - 100 = 924, and the first to 924 - 120 = 804.
            float x = 1024.0f;
            for (int i = mRightButtonNames.Count - 1; i >= 0; i--)
            {
                CardBoxHeaderIconButton btn = mRightButtons[mRightButtonNames[i]];
                x -= (btn.ButtonWidth + 20);
                btn.x = x;
            }
        }

        private void RemoveRightButtons()
        {
            foreach (CardBoxHeaderIconButton button in mRightButtons.Values)
            {
                button.Destroy();
                base.removeChild(button);
            }
            // Clears both collections so buttons can be added again under the same names.
            mRightButtonNames.Clear();
            mRightButtons.Clear();
        }
    }
}
