/*
 * Manages the badge icons in a card thumbnail's top-right corner: checked mark, evolution-type
 * icon and NEW mark. Each property setter creates or removes its icon through UpdateEnabledAt, and
 * the dictionary doubles as the state the getters read back. A key is present exactly while its
 * icon is on the asset. After every change ChangeIconDisplay shows only the first present icon in
 * enum order and hides the rest. Reset and Destroy remove every icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Views
{
    public class CardThumbnailRightTopIcon : AppDisplayObjectContainer
    {
        /// <summary>
        /// Declaration order is display priority: CHECKED beats CAN_EVOLUTION_TYPE beats NEW. MAX
        /// only bounds the loop in ChangeIconDisplay.
        /// </summary>
        enum IconType
        {
            CHECKED,
            CAN_EVOLUTION_TYPE,
            NEW,
            MAX,
        }

        /// <summary>
        /// Enabled icons keyed by type.
        /// </summary>
        private Dictionary<IconType, DisplayObject> mIconCacheList = new Dictionary<IconType, DisplayObject>();

        public CardThumbnailRightTopIcon()
        {
            AddChildren();
        }

        public bool IsNew
        {
            get
            {
                return this.mIconCacheList.ContainsKey(IconType.NEW);
            }
            set
            {
                UpdateEnabledAt(IconType.NEW, value);
            }
        }

        /// <summary>
        /// Keeps the last assigned type even after its icon is removed; the getter reports UNKNOWN
        /// whenever no icon is present.
        /// </summary>
        private EvolutionType mCanEvolutionType;
        public EvolutionType CanEvolutionType
        {
            get
            {
                if (this.mIconCacheList.ContainsKey(IconType.CAN_EVOLUTION_TYPE))
                {
                    return this.mCanEvolutionType;
                }

                return EvolutionType.UNKNOWN;
            }
            set
            {
                this.mCanEvolutionType = value;
                // UNKNOWN removes the icon; any other value rebuilds it for the new type.
                UpdateEnabledAt(IconType.CAN_EVOLUTION_TYPE, (this.mCanEvolutionType != EvolutionType.UNKNOWN));
            }
        }

        public bool Checked
        {
            get
            {
                return this.mIconCacheList.ContainsKey(IconType.CHECKED);
            }
            set
            {
                UpdateEnabledAt(IconType.CHECKED, value);
            }
        }

        public override void Destroy()
        {
            ResetAllIcons();
            base.Destroy();
        }

        public void Reset()
        {
            ResetAllIcons();
        }

        private void AddChildren()
        {
            AddAsset(null);
            // The badge layer takes no mouse input.
            this.AssetAsMovieClip.mouseEnabled = false;
        }

        /// <summary>
        /// Example: CHECKED and NEW both present shows CHECKED and hides NEW. Once CHECKED is
        /// removed, the next call shows NEW.
        /// </summary>
        private void ChangeIconDisplay()
        {
            int iconMax = (int)IconType.MAX;
            bool isPreviousVisible = false;
            for (int i = 0; i < iconMax; i++)
            {
                IconType iconType = (IconType)i;
                if (this.mIconCacheList.Keys.Contains(iconType))
                {
                    if (!isPreviousVisible)
                    {
                        this.mIconCacheList[iconType].visible = true;
                    }
                    else
                    {
                        this.mIconCacheList[iconType].visible = false;
                    }
                    isPreviousVisible = true;
                }
            }
        }

        private void ResetAllIcons()
        {
            // Iterates a copied key list, then clears the dictionary, so removal never changes the
            // collection being walked.
            this.mIconCacheList.Keys.ToList().ForEach(
                delegate (IconType icon)
                {
                    DisplayObject ico = this.mIconCacheList[icon];
                    if (ico != null)
                    {
                        this.mAsset_mc.removeChild(ico);
                    }
                }
            );
            this.mIconCacheList.Clear();
        }

        private void UpdateEnabledAt(IconType iconType, bool enabled)
        {
            if (enabled)
            {
                AddIconAt(iconType);
            }
            else
            {
                RemoveIconAt(iconType);
            }

            ChangeIconDisplay();
        }

        private void AddIconAt(IconType iconType)
        {
            // The evolution icon is always rebuilt, since its look depends on mCanEvolutionType.
            // The other icons are reused when already present.
            if (iconType == IconType.CAN_EVOLUTION_TYPE)
            {
                RemoveIconAt(iconType);
            }

            if (!this.mIconCacheList.ContainsKey(iconType))
            {
                DisplayObject icon = null;
                switch (iconType)
                {
                    case IconType.NEW: // = 直接配置
                        icon = new NewIcon(NewIconType.CARD);
                        icon.x = 115;
                        icon.y = 4;
                        break;
                    case IconType.CHECKED: // <- チェック表示
                        icon = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceChecked");
                        // CHECKED and the evolution icon share the spot (156, 15);
                        // ChangeIconDisplay keeps only one of them visible.
                        icon.x = 156;
                        icon.y = 15;
                        break;
                    case IconType.CAN_EVOLUTION_TYPE: // <- 選択可能なランク種別アイコン
                        icon = IconFactory.CreateEvolutionTypeIcon(this.mCanEvolutionType);
                        icon.x = 156;
                        icon.y = 15;
                        break;
                }

                // A null icon, such as MAX falling through the switch, is not stored, so the
                // matching getter keeps returning false.
                if (icon != null)
                {
                    this.mAsset_mc.addChild(icon);
                    this.mIconCacheList[iconType] = icon;
                }
            }
        }

        private void RemoveIconAt(IconType iconType)
        {
            // Removing an absent icon does nothing.
            if (this.mIconCacheList.ContainsKey(iconType))
            {
                DisplayObject icon = this.mIconCacheList[iconType];
                this.mAsset_mc.removeChild(icon);
                this.mIconCacheList.Remove(iconType);
            }
        }
    }
}
