/*
 * Builds one row of a selectable menu list from a SWF asset. The row has a title text, an optional
 * title icon and an optional checkbox or radio marker. On the right it shows a grid of icons, a
 * "none" label or a single icon button. A static constructor builds and destroys a throwaway
 * instance to read the asset's size and part heights, and the static height helpers use these
 * values to size rows before any exist. Type, TitleIcon, SetRightIcons and SetRightIconButton swap
 * their child views and then call UpdateLayout, which repositions the title, stretches the body to
 * fit the icon rows and moves the bottom border under it. Destroy returns the title text field to
 * TTFCache and tears down the owned buttons and icons.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using pumpkin;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class SelectMenuCell : AbstractCell
    {
        /// <summary>
        /// Used as the number of icons per row in the right-hand grid: an icon's column is its
        /// index modulo this value, and its row is the index divided by it.
        /// </summary>
        public const float ICON_MAX_ROW = 4;
        public const float ICON_SIZE = 66;
        public const float ICON_OFFSET = 2;
        public const float ICON_MARGIN_TOP = 21;
        /// <summary>
        /// Each grid cell advances by ICON_SIZE plus this margin, 75 units, in both directions; the
        /// trailing margin is subtracted when measuring the grid's width and height.
        /// </summary>
        public const float MARGIN_RIGHT_PER_ICON = 9;
        public static readonly float ICON_Y = ICON_MARGIN_TOP + BORDER_TOP_HEIGHT - ICON_OFFSET;
        /// <summary>
        /// Set in the static constructor from a measured instance, together with the three height
        /// fields below.
        /// </summary>
        public static readonly Rect CELL_RECT;


        public static readonly float DEFAULT_BASE_HEIGHT;
        public static readonly float BORDER_TOP_HEIGHT;
        public static readonly float BORDER_BOTTOM_HEIGHT;

        /// <summary>
        /// Used as the body tint while highlighted and as the main button's pressed color;
        /// DISABLE_COLOR is the button's disabled color.
        /// </summary>
        public static readonly Color HIGHLIGHT_COLOR = new Color(1.4f, 1.4f, 1.4f);
        public static readonly Color DISABLE_COLOR = new Color(0.7f, 0.7f, 0.7f);

        //----------------------------------------------------------------
        // 静的メソッド
        //----------------------------------------------------------------
        public static float GetHeight(int rightIconCounts)
        {
            // The full cell height is the body height for the given icon count plus the measured
            // top and bottom border heights.
            float baseBodyHeight = GetBaseBodyHeight(rightIconCounts);
            return baseBodyHeight + BORDER_TOP_HEIGHT + BORDER_BOTTOM_HEIGHT;
        }

        public static float GetBaseBodyHeight(int rightIconCounts)
        {
            // ICON_MAX_ROW is a float, so the division is not truncated: 5 icons give ceil(1.25) =
            // 2 rows, while 0 to 4 icons give at most 1 row and keep the asset's default body
            // height.
            int rows = Mathf.CeilToInt(rightIconCounts / ICON_MAX_ROW);

            if (rows <= 1)
            {
                return DEFAULT_BASE_HEIGHT;
            }
            else
            {
                // Worked example for 2 rows: 2 * (66 + 9) - 9 + 21 * 2 = 183, which is the icon
                // rows minus the last gap, plus top and bottom padding.
                return (rows * (ICON_SIZE + MARGIN_RIGHT_PER_ICON)) - MARGIN_RIGHT_PER_ICON + (ICON_MARGIN_TOP * 2);
            }
        }

        static SelectMenuCell()
        {
            // The dummy has no callback and is built only to read sizes before being destroyed;
            // UpdateLayout never runs on it, so these are the asset's unmodified values.
            SelectMenuCell dummy = new SelectMenuCell(null);

            CELL_RECT = new Rect(0, 0, dummy.width, dummy.height);
            DEFAULT_BASE_HEIGHT = dummy.mBaseBody_mc.height;
            BORDER_TOP_HEIGHT = dummy.mBaseTop_mc.height;
            BORDER_BOTTOM_HEIGHT = dummy.mBaseBottom_mc.height;

            dummy.Destroy();
        }

        //----------------------------------------------------------------
        // プロパティ
        //----------------------------------------------------------------
        public bool ButtonEnabled
        {
            get
            {
                return mButton.Enabled;
            }
            set
            {
                mButton.Enabled = value;
                // Disabling dims the title to a quarter opacity and also disables the right icon
                // button when one exists.
                mTitle_txt.alpha = value ? 1f : 0.25f;

                if (mRightIconButton != null)
                {
                    mRightIconButton.Enabled = value;
                }

                // The disable background is added at most once and is removed again when the cell
                // is re-enabled.
                if (value)
                {
                    RemoveButtonDisableBg();
                }
                else
                {
                    AddButtonDisableBg();
                }
            }
        }

        public CheckableType Type
        {
            get
            {
                return mCheckableType;
            }
            set
            {
                // An unchanged value returns early, so the check view is not destroyed and
                // rebuilt.
                if (mCheckableType == value)
                {
                    return;
                }

                mCheckableType = value;

                AddCheckable();

                UpdateLayout();
            }
        }

        public bool Checked
        {
            get
            {
                // A cell without a checkable view reports unchecked.
                return mCheck_mc != null ? mCheck_mc.Checked : false;
            }
            set
            {
                if (mCheck_mc != null)
                {
                    mCheck_mc.Checked = value;
                }

                // This runs after the check view is updated, because Highlight rereads Checked and
                // forces the tint on while it is true; without a check view, value alone decides
                // the tint.
                Highlight(value);
            }
        }

        public string Title
        {
            get
            {
                return mTitle_txt != null ? mTitle_txt.text : null;
            }
            set
            {
                mTitle_txt.text = value;
            }
        }

        public DisplayObject TitleIcon
        {
            get
            {
                return mTitleIcon_mc;
            }
            set
            {
                // AddTitleIcon removes the previous icon first; UpdateLayout then shifts the title
                // right by 80 while an icon is present.
                AddTitleIcon(value);
                UpdateLayout();
            }
        }

        //----------------------------------------------------------------
        // メンバ変数
        //----------------------------------------------------------------
        private CheckableType mCheckableType;

        private UIButton mButton;
        private UIButton mRightIconButton;

        /// <summary>
        /// Counts every list entry, including nulls that the grid skips, and drives the body height
        /// in UpdateLayout.
        /// </summary>
        private int mRightIconsCount;
        private List<DisplayObject> mRightIconList;

        private DisplayObject		mTitleIcon_mc;
        private UnityTTFBitmapTextField mTitle_txt;

        private AbstractCheckableView mCheck_mc;

        /// <summary>
        /// The single right button and the icon grid or "none" label are never shown together,
        /// because each setter clears the other.
        /// </summary>
        private MovieClip mRightIcon_btn;

        private MovieClip mRightIcons_mc;
        private MovieClip mRightNoneLabel_mc;
        private MovieClip mBase_mc;
        private MovieClip mBaseBody_mc;
        private MovieClip mBaseTop_mc;
        private MovieClip mBaseBottom_mc;

        private MovieClip mButtonDisableBg_mc;

        public SelectMenuCell(Action<ITableCell> positiveCallback)
            : base(positiveCallback)
        {
            AddChildren();
            Layout();
            // The whole asset acts as the main button; pressing it runs the base class's
            // SelectPositive.
            mButton = new UIButton(mAsset_mc, (sender) =>
            {
                SelectPositive();
            });

            mButton.PressedColor = HIGHLIGHT_COLOR;
            mButton.DisabledColor = DISABLE_COLOR;
        }

        public override void Destroy()
        {
            // The title field is handed back to TTFCache for reuse rather than destroyed, and the
            // reference is cleared.
            TTFCache.Cache(mTitle_txt);
            mTitle_txt = null;
            mButton.Destroy();
            mButton = null;
            // Passing null removes and destroys the right icon button without adding a new one.
            SetRightIconButton(null);
            RemoveTitleIcon();
            RemoveRightIcons();

            base.Destroy();
        }

        public float GetBaseHeight()
        {
            return mBase_mc.height;
        }

        public void SetRightIconButton(MovieClip btn, Action<SelectMenuCell> callback = null)
        {
            // Any previous button and its UIButton wrapper are removed first, so a call with null
            // only clears them.
            if (mRightIcon_btn != null)
            {
                removeChild(mRightIcon_btn);
                mRightIcon_btn = null;
            }

            if (mRightIconButton != null)
            {
                mRightIconButton.Destroy();
                mRightIconButton = null;
            }

            if (btn == null)
            {
                return;
            }

            // Clearing the right icons keeps the button and the grid exclusive; SetRightIcons
            // calls back here with null, which finds nothing left to remove.
            SetRightIcons(null);

            mRightIcon_btn = btn;
            addChild(mRightIcon_btn);

            // The callback is optional and receives this cell when the right button is pressed.
            mRightIconButton = new UIButton(mRightIcon_btn, (sender) =>
            {
                if (callback != null)
                {
                    callback(this);
                }
            });

            UpdateLayout();
        }

        public void SetRightIcons(List<DisplayObject> iconList)
        {
            // The tint is reset first; Highlight keeps it on anyway while the cell is checked.
            Highlight(false);

            // Old icons are removed and destroyed, and any right button is cleared, before the new
            // list is taken.
            RemoveRightIcons();
            SetRightIconButton(null);

            mRightIconList = iconList;
            // A null list shows nothing on the right and restores the default body height.
            if (mRightIconList == null)
            {
                mRightIconsCount = 0;
                UpdateLayout();
                return;
            }

            mRightIconsCount = mRightIconList.Count;

            // An empty list, unlike null, shows the "Label_None" clip at a fixed position inside
            // the asset.
            if (mRightIconsCount == 0)
            {
                mRightNoneLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Label_None");
                mRightNoneLabel_mc.x = 766;
                mRightNoneLabel_mc.y = 43;
                mAsset_mc.addChild(mRightNoneLabel_mc);
            }
            else
            {
                // A non-empty icon list turns on the body highlight.
                Highlight(true);
                mRightIcons_mc = new MovieClip();

                int index = 0;
                float wdth = ICON_SIZE + MARGIN_RIGHT_PER_ICON;
                float totalWidth = 0;
                float colpos = 0;

                foreach (DisplayObject icon_mc in mRightIconList)
                {
                    // Null entries are skipped without advancing index, so later icons close the
                    // gap, though mRightIconsCount still counts them.
                    if (icon_mc == null)
                    {
                        continue;
                    }

                    mRightIcons_mc.addChild(icon_mc);
                    // Example with 6 icons and a 75-unit step: index 5 lands in column 1, row 1,
                    // at (75, 75); totalWidth reaches 4 * 75 - 9 = 291 once a fourth column is
                    // used.
                    colpos = index % ICON_MAX_ROW;
                    icon_mc.x = colpos * wdth;
                    icon_mc.y = Mathf.FloorToInt(index / ICON_MAX_ROW) * wdth;
                    totalWidth = Mathf.Max(totalWidth, (colpos + 1) * wdth - MARGIN_RIGHT_PER_ICON);
                    index++;
                }

                // Right-aligns the grid with a 20-unit gap from the base's right edge; its y is
                // set later in UpdateLayout.
                mRightIcons_mc.x = mBase_mc.width - totalWidth - 20f;
                mAsset_mc.addChild(mRightIcons_mc);

            }

            UpdateLayout();
        }

        private void AddChildren()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "SelectButtonCell");
            AddAsset(asset);

            // AddTitle sizes the text field to the cell's width as it is at this point, before any
            // layout changes.
            AddTitle();

            // The base parts are looked up by instance name inside the asset; UpdateLayout later
            // changes the body height and the bottom's y.
            mBase_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
            mBaseTop_mc = AppDisplayObjectContainer.AsMovieClip(mBase_mc, "top_mc");
            mBaseBody_mc = AppDisplayObjectContainer.AsMovieClip(mBase_mc, "body_mc");
            mBaseBottom_mc = AppDisplayObjectContainer.AsMovieClip(mBase_mc, "bottom_mc");
        }

        private void AddTitle()
        {
            TextFormat format = null;

            // A text format is built only when the cache holds nothing under this key; otherwise
            // null is passed to TTFCache.Get.
            if (TTFCache.Empty(TTFCacheKey.SELECT_MENU_CELL))
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 38, TextFieldAlign.LEFT, false, 1.2f);
            }

            mTitle_txt = TTFCache.Get(TTFCacheKey.SELECT_MENU_CELL, format);

            mTitle_txt.width = this.width;
            mTitle_txt.x = 17;
            mTitle_txt.y = 33;
            mAsset_mc.addChild(mTitle_txt);
        }

        private void RemoveCheckable()
        {
            if (mCheck_mc != null)
            {
                mAsset_mc.removeChild(mCheck_mc);
                mCheck_mc.Destroy();
                mCheck_mc = null;
                mCheck_mc = null;
            }
        }

        private void AddCheckable()
        {
            // Any existing check view is removed and destroyed first; types other than CHECKBOX
            // and RADIO leave the cell without one.
            RemoveCheckable();

            switch (mCheckableType)
            {
            case CheckableType.CHECKBOX:
                mCheck_mc = new CheckBox();
                break;
            case CheckableType.RADIO:
                mCheck_mc = new RadioButton();
                break;
            default:
                break;
            }

            if (mCheck_mc == null)
            {
                return;
            }

            mAsset_mc.addChild(mCheck_mc);

            mCheck_mc.Checked = Checked;
        }

        private void UpdateLayout()
        {
            // Without a check view the title sits at 17; with a checkbox or radio, a title icon
            // moves to 120 and the title to 125.
            int x = 17;
            int titleWidthOffset = x;

            switch (Type)
            {
            case CheckableType.RADIO:
                x = 120;
                titleWidthOffset = 125;
                break;
            case CheckableType.CHECKBOX:
                x = 120;
                titleWidthOffset = 125;
                break;
            }


            if (mTitleIcon_mc != null)
            {
                mTitleIcon_mc.x = x;
                mTitleIcon_mc.y = ICON_Y;
                // Example: CHECKBOX plus a title icon puts the icon at 120 and the title at 125 +
                // 80 = 205.
                titleWidthOffset += 80;
            }

            mTitle_txt.x = titleWidthOffset;

            if (mRightIcons_mc != null)
            {
                mRightIcons_mc.y = ICON_Y;
            }

            // Only an icon grid changes the body height; a "none" label, the right button or no
            // right content keep the default height.
            float baseBodyHeight = DEFAULT_BASE_HEIGHT;

            if (mRightIcons_mc != null)
            {
                baseBodyHeight = GetBaseBodyHeight(mRightIconsCount);
            }

            mBaseBody_mc.height = baseBodyHeight;
            // Moves the bottom border so it sits directly under the resized body.
            mBaseBottom_mc.y = mBaseBody_mc.y + mBaseBody_mc.height;

            if (mCheck_mc != null)
            {
                // The check view is given the new body height.
                mCheck_mc.UpdateLayout(baseBodyHeight);
            }


            if (mRightIcon_btn != null)
            {
                // Right-aligns the button 23 units from the base's right edge and 3 units above
                // the icon row.
                mRightIcon_btn.x = mBase_mc.width - mRightIcon_btn.width - 23;
                mRightIcon_btn.y = ICON_Y - 3;
            }
        }

        private void Highlight(bool isHighlight)
        {
            // A checked cell always stays highlighted, whatever the caller passes.
            if (Checked)
            {
                isHighlight = true;
            }

            mBaseBody_mc.colorTransform = isHighlight? HIGHLIGHT_COLOR : Color.white;
        }

        private void RemoveTitleIcon()
        {
            if (mTitleIcon_mc == null)
            {
                return;
            }

            // A title icon that is an AppDisplayObjectContainer is destroyed, and any other icon
            // is only removed; the field is not cleared here, and AddTitleIcon overwrites it.
            AppDisplayObjectContainer aCont = mTitleIcon_mc as  AppDisplayObjectContainer;
            if (aCont != null)
            {
                aCont.Destroy();
            }

            mAsset_mc.removeChild(mTitleIcon_mc);
        }

        private void AddTitleIcon(DisplayObject icon_mc)
        {
            RemoveTitleIcon();
    
            mTitleIcon_mc = icon_mc;

            if (mTitleIcon_mc != null)
            {
                mAsset_mc.addChild(mTitleIcon_mc);
            }
        }

        private void RemoveRightIcons()
        {
            if (mRightNoneLabel_mc != null)
            {
                mAsset_mc.removeChild(mRightNoneLabel_mc);
                mRightNoneLabel_mc = null;
            }

            if (mRightIcons_mc != null)
            {
                mAsset_mc.removeChild(mRightIcons_mc);
                mRightIcons_mc = null;
            }


            // Icons from the previous list that are AppDisplayObjectContainer are destroyed;
            // SetRightIcons replaces the list reference itself.
            if (mRightIconList != null)
            {
                mRightIconList.ForEach((icon_mc) =>
                {
                    AppDisplayObjectContainer aCont = icon_mc as  AppDisplayObjectContainer;
                    if (aCont != null)
                    {
                        aCont.Destroy();
                    }
                });
            }
        }

        private void AddButtonDisableBg()
        {
            // This guard stops a second background from being stacked.
            if (mButtonDisableBg_mc != null)
            {
                return;
            }

            mButtonDisableBg_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
            // Inserted at index 0, below the cell's other children, sized to the base and left
            // fully transparent.
            addChildAt(mButtonDisableBg_mc, 0);
            mButtonDisableBg_mc.width = mBase_mc.width;
            mButtonDisableBg_mc.height = mBase_mc.height;
            mButtonDisableBg_mc.alpha = 0.0f;
        }

        private void RemoveButtonDisableBg()
        {
            if (mButtonDisableBg_mc != null)
            {
                // The field is cleared so that a later disable creates a fresh background.
                removeChild(mButtonDisableBg_mc);
                mButtonDisableBg_mc = null;
            }
        }
    }
}
