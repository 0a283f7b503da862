/*
 * Draws a number or short token as a row of bitmap glyph movie clips inside a display container,
 * tinting and laying them out by style. A NumberStyle is turned into a glyph set, sizes, layer
 * flags and colors, either through styleDataMap or from the digits in its name. Setting Num,
 * String or Char runs _Update, which returns the old clips to BitmapFontMCPool and builds new
 * ones: one checked-out clip per character, or one created clip for a whole known word. Each clip
 * is framed and tinted, then Arrange moves a cursor along the row according to Align and letter
 * spacing. Kerning then nudges neighbouring glyphs using the shared static kerning tables, which
 * SetKerningParameters must fill beforehand.
 */
namespace BraleZo.ReversiD.Views {
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;

    using UnityEngine;

    using pumpkin.display;
    using pumpkin.events;
    using pumpkin.text;

    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Controllers;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;

    public class BitmapFontDisplay : DisplayObjectContainer {
        /// <summary>
        /// Resolved look of a public style: the glyph set whose clips are fetched (baseStyle), the
        /// glyph box size used for spacing (size), the reference size that Size divides by (scale),
        /// which child layers to drive, and their tints. The constructor chosen fixes the layer
        /// flags. Three arguments give no layers and white tints, five add the outline flag and a
        /// base tint, six also turn on the overlay, and seven also turn on the highlight.
        /// </summary>
        private struct StyleData {
            public NumberStyle baseStyle;
            public int size;
            public int scale;
            public bool hasOutline;
            public bool hasOverlay;
            public bool hasHighlight;
            public Color baseColor;
            public Color overlayColor;
            public Color highlightColor;
            /// <summary>
            /// Plain glyph set: every layer flag is off and every tint is white, so exceptional
            /// styles keep the clip's own colors.
            /// </summary>
            public StyleData(NumberStyle baseStyle_, int size_, int s_) {
                baseStyle = baseStyle_;
                size = size_;
                scale = s_;
                hasOutline = false;
                hasOverlay = false;
                hasHighlight = false;
                baseColor = Color.white;
                overlayColor = Color.white;
                highlightColor = Color.white;
            }
            public StyleData(NumberStyle baseStyle_, int size_, int s_, bool outline, Color color) {
                baseStyle = baseStyle_;
                size = size_;
                scale = s_;
                hasOutline = outline;
                hasOverlay = false;
                hasHighlight = false;
                baseColor = color;
                overlayColor = Color.white;
                highlightColor = Color.white;
            }
            public StyleData(NumberStyle baseStyle_, int size_, int s_, bool outline, Color color, Color oColor) {
                baseStyle = baseStyle_;
                size = size_;
                scale = s_;
                hasOutline = outline;
                hasOverlay = true;
                hasHighlight = false;
                baseColor = color;
                overlayColor = oColor;
                highlightColor = Color.white;
            }
            public StyleData(NumberStyle baseStyle_, int size_, int s_, bool outline, Color color, Color oColor, Color hColor) {
                baseStyle = baseStyle_;
                size = size_;
                scale = s_;
                hasOutline = outline;
                hasOverlay = true;
                hasHighlight = true;
                baseColor = color;
                overlayColor = oColor;
                highlightColor = hColor;
            }
        }

        /// <summary>
        /// Styles whose glyph clips are drawn as a single layer. GotoAndStopWithSetColor moves the
        /// clip itself to the frame and tints it only when the base color is not white, instead of
        /// driving the base, overlay, outline and highlight children. Membership is tested on the
        /// public Style, not on BaseStyle.
        /// </summary>
        static readonly HashSet<NumberStyle> exceptionList = new HashSet<NumberStyle>() {
            NumberStyle.RAINBOW84B,
            NumberStyle.GREEN_PURPLE84I,
            NumberStyle.STRIPE84,
            NumberStyle.BLUE27,
            NumberStyle.YELLOW27,
            NumberStyle.YELLOW61,
            NumberStyle.ORANGE114,
            NumberStyle.WHITE114,
            NumberStyle.WHITE100i,
            NumberStyle.GOLD_PLATE_BLACK54,
            NumberStyle.GOLD_PLATE_RED54,
            NumberStyle.RED126,
            NumberStyle.GREEN126,
            NumberStyle.SUNRISE54,
            NumberStyle.SUNRISE_WHITE,
            NumberStyle.SUNRISE_DARK,
            NumberStyle.RED84B_FOR_MAX
        };

        /// <summary>
        /// Glyph sets that Kerning measures with ParamsItalic. The lookup uses BaseStyle, so
        /// BLUE84I kerns as italic because its glyph set WHITE84I is listed, while BLUE84B falls
        /// back to Params because WHITE84B is not.
        /// </summary>
        static readonly HashSet<NumberStyle> italicStyleList = new HashSet<NumberStyle>() {
            NumberStyle.WHITE84I,
            NumberStyle.GREEN_PURPLE84I,
            NumberStyle.WHITE100i,
            NumberStyle.STRIPE84,
            NumberStyle.BLUE84,
            NumberStyle.GRAY84,
            NumberStyle.GREEN84,
            NumberStyle.ORANGE84,
            NumberStyle.PINK84,
            NumberStyle.PURPLE84,
            NumberStyle.RED84,
            NumberStyle.RED_PURPLE84,
            NumberStyle.WHITE84,
            NumberStyle.YELLOW84,
            NumberStyle.WHITE100ibase,
            NumberStyle.WHITE164,
            NumberStyle.ORANGE114,
            NumberStyle.WHITE114,
            NumberStyle.RED126,
            NumberStyle.GREEN126
        };

        /// <summary>
        /// Base and overlay tint pairs for the layered 84-size styles; each pair goes to the base
        /// and overlay children of a glyph clip.
        /// </summary>
        static readonly Color BlueBase    = new Color(41f/255f,55f/255f,163f/255f, 1f);
        static readonly Color BlueOverlay = new Color(143f/255f,171f/255f,223f/255f, 1f);
        static readonly Color GrayBase    = new Color(101f/255f,101f/255f,101f/255f, 1f);
        static readonly Color GrayOverlay = new Color(183f/255f,183f/255f,183f/255f, 1f);
        static readonly Color GreenBase    = new Color(43f/255f,181f/255f,28f/255f, 1f);
        static readonly Color GreenOverlay = new Color(223f/255f,246f/255f,167f/255f, 1f);
        static readonly Color OrangeBase    = new Color(208f/255f,123f/255f,31f/255f, 1f);
        static readonly Color OrangeOverlay = new Color(1f,243f/255f,171f/255f, 1f);
        static readonly Color LightBlueBase   = new Color(59f/255f,123f/255f,162f/255f, 1f);
        static readonly Color LightBlueOverlay= new Color(143f/255f,223f/255f,214f/255f, 1f);
        static readonly Color PurpleBase   = new Color(102f/255f,46f/255f,178f/255f, 1f);
        static readonly Color PurpleOverlay= new Color(145f/255f,159f/255f,231f/255f, 1f);
        static readonly Color RedBase   = new Color(174f/255f,10f/255f,10f/255f, 1f);
        static readonly Color RedOverlay= new Color(238f/255f,140f/255f,92f/255f, 1f);
        static readonly Color RedPurpleBase    = new Color(121f/255f,28f/255f,180f/255f, 1f);
        static readonly Color RedPurpleOverlay = new Color(228f/255f,109f/255f,221f/255f, 1f);
        static readonly Color PinkBase    = new Color(234f/255f,31f/255f,140f/255f, 1f);
        static readonly Color PinkOverlay = new Color(243f/255f,115f/255f,193f/255f, 1f);
        static readonly Color WhiteBase    = new Color(215f/255f,215f/255f,215f/255f, 1f);
        static readonly Color WhiteOverlay = new Color(1f,1f,1f, 1f);
        static readonly Color YellowBase    = new Color(234f/255f,182f/255f,1f/255f, 1f);
        static readonly Color YellowOverlay = new Color(253f/255f,1f,121f/255f, 1f);

        /// <summary>
        /// Single tints for styles that recolor a white glyph set through its base layer or, for
        /// exceptional styles, through the whole clip.
        /// </summary>
        static readonly Color Yellow         = new Color(1f,1f,0f, 1f);
        static readonly Color SkyBlue        = new Color(0f,152f/255f,215f/255f, 1f);
        static readonly Color Silver         = new Color(196f/255f,194f/255f,186f/255f, 1f);
        static readonly Color Red            = new Color(230f/255f,0f,18f/255f, 1f);
        static readonly Color Red84b         = new Color(225f/255f,0f,79f/255f, 1f);
        static readonly Color Pink           = new Color(240f/255f,55f/255f,114f/255f, 1f);
        static readonly Color VerySoftPink   = new Color(237f/255f,143f/255f,180f/255f, 1f);
        static readonly Color PurePink       = new Color(227f/255f,0f,79f/255f, 1f);
        static readonly Color Orange         = new Color(235f/255f,97f/255f,0f, 1f);
        static readonly Color VerySoftOrange = new Color(251f/255f,219f/255f,173f/255f, 1f);
        static readonly Color Gold           = new Color(230f/255f,183f/255f,32f/255f, 1f);
        static readonly Color Emerald        = new Color(58f/255f,219f/255f,180f/255f, 1f);
        static readonly Color Beige          = new Color(197f/255f,181f/255f,147f/255f, 1f);
        
        static readonly Color Cream    = new Color(245f/255f,234f/255f,212f/255f, 1f);
        static readonly Color Chromium = new Color(201f/255f,188f/255f,181f/255f, 1f);
        static readonly Color Bronze   = new Color(233f/255f,178f/255f,117f/255f, 1f);
        
        /// <summary>
        /// Highlight, overlay and base triples for the 164-size styles, which drive all three
        /// tinted layers; the alpha channel is part of the tint handed to colorTransform.
        /// </summary>
        static readonly Color Gold164Highlight = new Color(1f,1f,1f, 0.7f);
        static readonly Color Gold164Overlay = new Color(1f,250f/255f,187f/255f, 0.9f);
        static readonly Color Gold164Base    = new Color(227/255f, 160/255f, 0, 1f);

        static readonly Color Silver164Highlight = new Color(1f,1f,1f, 0.7f);
        static readonly Color Silver164Overlay = new Color(1f,1f, 1f, 1f);
        static readonly Color Silver164Base    = new Color(109f/255f, 109/255f, 105/255f, 1f);

        static readonly Color Bronze164Highlight = new Color(1f,1f,1f, 0.7f);
        static readonly Color Bronze164Overlay = new Color(1f, 1f, 1f, 0.78f);
        static readonly Color Bronze164Base    = new Color(238f/255f, 118/255f, 0, 1f);

        static readonly Color Chromium164Highlight = new Color(213/255f, 208f/255f, 185/255f, 0.6f);
        static readonly Color Chromium164Overlay = new Color(234/255f, 229/255f, 220/255f, 1f);
        static readonly Color Chromium164Base    = new Color(110/255f, 93/255f, 86/255f, 1f);

        static readonly Color Red164Highlight = new Color(229/255f, 118/255f, 96/255f, 0.84f);
        static readonly Color Red164Overlay = new Color(251/255f, 157/255f, 115/255f, 1f);
        static readonly Color Red164Base    = new Color(178/255f, 4/255f, 0, 1f);

        static readonly Color LightGreen    = new Color(93/255f, 182f/255f, 124f/255f, 1f);
        static readonly Color Brown    = new Color(135/255f, 117/255f, 111/255f, 1f);
        static readonly Color Blue100i    = new Color(0/255f, 160/255f, 233/255f, 1f);

        static readonly Color ClassDiamond164Highlight = new Color(1f,1f,1f, 0.9f);
        static readonly Color ClassDiamond164Overlay = new Color(252/255f, 252/255f, 252/255f, 1f);
        static readonly Color ClassDiamond164Base    = new Color(205/255f, 243/255f, 249/255f, 1f);

        static readonly Color ClassPlatinum164Highlight = new Color(164/255f, 178/255f, 188/255f, 1f);
        static readonly Color ClassPlatinum164Overlay = new Color(1f,1f, 1f, 1f);
        static readonly Color ClassPlatinum164Base    = new Color(98/255f, 111/255f, 119/255f, 1f);

        static readonly Color ClassGold164Highlight = new Color(1f,249f/255f,235/255f, 0.7f);
        static readonly Color ClassGold164Overlay = new Color(1f,221f/255f,138/255f, 1f);
        static readonly Color ClassGold164Base    = new Color(199/255f, 122/255f, 0, 1f);

        static readonly Color ClassSilver164Highlight = new Color(185/255f, 185/255f, 185/255f, 1f);
        static readonly Color ClassSilver164Overlay = new Color(1f,1f, 1f, 0.8f);
        static readonly Color ClassSilver164Base    = new Color(101/255f, 98/255f, 98/255f, 1f);

        static readonly Color ClassBronze164Highlight = new Color(225/255f, 179/255f, 114/255f, 1f);
        static readonly Color ClassBronze164Overlay = new Color(238/255f, 191/255f, 127/255f, 1f);
        static readonly Color ClassBronze164Base    = new Color(194/255f, 94/255f, 16/255f, 1f);

        static readonly Color ClassSimbolSilver = new Color(231/255f, 223/255f, 203/255f, 1f);
        static readonly Color ClassSimbolYellow = new Color(245/255f, 224/255f, 31/255f, 1f);
        static readonly Color ClassSimbolPurple = new Color(134/255f, 54/255f, 244/255f, 1f);
        static readonly Color ClassSimbolRed = new Color(252/255f, 56/255f, 43/255f, 1f);

        static readonly Color ClassBattleRecord100 = new Color(217/255f, 209/255f, 190/255f, 1f);

        static readonly Color Purple164Base = new Color(128/255f, 28/255f, 193/255f, 1f);
        static readonly Color Purple164Overlay = new Color(220/255f, 144/255f, 243/255f, 1f);
        static readonly Color Purple164Highlight = new Color(197/255f, 73/255f, 244/255f, 0.7f);

        static readonly Color HydrangeaBlue = new Color(42/255f, 102/255f, 148/255f, 1f);

        static readonly Color ClassDiamond100 = new Color(194/255f, 212/255f, 228/255f, 1f);
        static readonly Color BattleCoin100 = new Color(1f, 76/255f, 47/255f, 1f);


        /// <summary>
        /// Table from public style to its StyleData. Many styles share one white glyph set and
        /// differ only by tint. For example, BLUE84 fetches WHITE84 clips, uses ResourceSize 100
        /// for spacing and ScaleSize 84 for Size, shows the outline layer, and tints base and
        /// overlay with the blue pair. Styles absent here fall back to name parsing in SetStyle, so
        /// a new style needs either an entry or a size in its name.
        /// </summary>
        static readonly Dictionary<NumberStyle, StyleData> styleDataMap =
            new Dictionary<NumberStyle, StyleData> {
            {NumberStyle.BLUE84,        new StyleData(NumberStyle.WHITE84, 100, 84, true, BlueBase, BlueOverlay)},
            {NumberStyle.BLUE84I,       new StyleData(NumberStyle.WHITE84I, 100, 84, false, BlueBase, BlueOverlay)},
            {NumberStyle.BLUE84B,       new StyleData(NumberStyle.WHITE84B, 96, 84, false, BlueBase, BlueOverlay)},
            {NumberStyle.GRAY84,        new StyleData(NumberStyle.WHITE84, 100, 84, true, GrayBase, GrayOverlay)},
            {NumberStyle.GREEN84,       new StyleData(NumberStyle.WHITE84, 100, 84, true, GreenBase, GreenOverlay)},
            {NumberStyle.GREEN84I,      new StyleData(NumberStyle.WHITE84I, 100, 84, false, GreenBase, GreenOverlay)},
            {NumberStyle.GREEN84B,      new StyleData(NumberStyle.WHITE84B, 96, 84, false, GreenBase, GreenOverlay)},
            {NumberStyle.ORANGE84,      new StyleData(NumberStyle.WHITE84, 100, 84, true, OrangeBase, OrangeOverlay)},
            {NumberStyle.LIGHTBLUE84I,  new StyleData(NumberStyle.WHITE84I, 100, 84, false, LightBlueBase, LightBlueOverlay)},
            {NumberStyle.LIGHTBLUE84B,  new StyleData(NumberStyle.WHITE84B, 96, 84, false, LightBlueBase, LightBlueOverlay)},
            {NumberStyle.PURPLE84,      new StyleData(NumberStyle.WHITE84, 100, 84, true, PurpleBase, PurpleOverlay)},
            {NumberStyle.PURPLE84I,     new StyleData(NumberStyle.WHITE84I, 100, 84, false, PurpleBase, PurpleOverlay)},
            {NumberStyle.PURPLE84B,     new StyleData(NumberStyle.WHITE84B, 96, 84, false, PurpleBase, PurpleOverlay)},
            {NumberStyle.RED84,         new StyleData(NumberStyle.WHITE84, 100, 84, true, RedBase, RedOverlay)},
            {NumberStyle.RED84I,        new StyleData(NumberStyle.WHITE84I, 100, 84, false, RedBase, RedOverlay)},
            {NumberStyle.RED84B,        new StyleData(NumberStyle.WHITE84B, 96, 84, false, RedBase, RedOverlay)},
            {NumberStyle.RED_PURPLE84,  new StyleData(NumberStyle.WHITE84, 100, 84, true, RedPurpleBase, RedPurpleOverlay)},
            {NumberStyle.RED_PURPLE84I, new StyleData(NumberStyle.WHITE84I, 100, 84, false, RedPurpleBase, RedPurpleOverlay)},
            {NumberStyle.RED_PURPLE84B, new StyleData(NumberStyle.WHITE84B, 96, 84, false, RedPurpleBase, RedPurpleOverlay)},
            {NumberStyle.PINK84,        new StyleData(NumberStyle.WHITE84, 100, 84, true, PinkBase, PinkOverlay)},
            {NumberStyle.WHITE84I,      new StyleData(NumberStyle.WHITE84I, 100, 84, false, WhiteBase, WhiteOverlay)},
            {NumberStyle.WHITE84B,      new StyleData(NumberStyle.WHITE84B, 96, 84, false, WhiteBase, WhiteOverlay)},
            {NumberStyle.YELLOW84,      new StyleData(NumberStyle.WHITE84, 100, 84, true, YellowBase, YellowOverlay)},
            {NumberStyle.YELLOW84I,     new StyleData(NumberStyle.WHITE84I, 100, 84, false, YellowBase, YellowOverlay)},
            {NumberStyle.YELLOW84B,     new StyleData(NumberStyle.WHITE84B, 96, 84, false, YellowBase, YellowOverlay)},
            {NumberStyle.STRIPE84,      new StyleData(NumberStyle.STRIPE84, 100, 84)},
            {NumberStyle.GREEN_PURPLE84I, new StyleData(NumberStyle.GREEN_PURPLE84I, 100, 84)},
            {NumberStyle.RAINBOW84B,   new StyleData(NumberStyle.RAINBOW84B, 96, 84)},
            {NumberStyle.RED84B_FOR_MAX, new StyleData(NumberStyle.WHITE_BASE, 96, 84, false, Red84b)},
            {NumberStyle.BLUE27,        new StyleData(NumberStyle.BLUE27, 34, 27)},
            {NumberStyle.YELLOW27,      new StyleData(NumberStyle.YELLOW27, 34, 27)},
            {NumberStyle.YELLOW61,      new StyleData(NumberStyle.YELLOW61, 84, 61)},
            {NumberStyle.ORANGE114,     new StyleData(NumberStyle.ORANGE114, 140, 114)},
            {NumberStyle.WHITE114,      new StyleData(NumberStyle.WHITE114, 140, 114)},

            {NumberStyle.YELLOW100,     new StyleData(NumberStyle.WHITE100, 100, 100, false, Yellow)},
            {NumberStyle.SKYBLUE100,    new StyleData(NumberStyle.WHITE100, 100, 100, false, SkyBlue)},
            {NumberStyle.SILVER100,     new StyleData(NumberStyle.WHITE100, 100, 100, false, Silver)},
            {NumberStyle.RED100,        new StyleData(NumberStyle.WHITE100, 100, 100, false, Red)},
            {NumberStyle.WHITE100,      new StyleData(NumberStyle.WHITE100, 100, 100)},
            {NumberStyle.PINK100,       new StyleData(NumberStyle.WHITE100, 100, 100, false, Pink)},
            {NumberStyle.VERY_SOFT_PINK100,new StyleData(NumberStyle.WHITE100, 100, 100, false, VerySoftPink)},
            {NumberStyle.PURE_PINK100,  new StyleData(NumberStyle.WHITE100, 100, 100, false, PurePink)},
            {NumberStyle.ORANGE100,     new StyleData(NumberStyle.WHITE100, 100, 100, false, Orange)},
            {NumberStyle.VERY_SOFT_ORANGE100,new StyleData(NumberStyle.WHITE100, 100, 100, false, VerySoftOrange)},
            {NumberStyle.GOLD100,       new StyleData(NumberStyle.WHITE100, 100, 100, false, Gold)},
            {NumberStyle.BLACK100,      new StyleData(NumberStyle.WHITE100, 100, 100, false, Color.black)},
            {NumberStyle.EMERALD100,    new StyleData(NumberStyle.WHITE100, 100, 100, false, Emerald)},
            {NumberStyle.BEIGE100,      new StyleData(NumberStyle.WHITE100, 100, 100, false, Beige)},

            // The battle views' numerals, whose names carry no size: their own glyph sets, at 100.
            {NumberStyle.ATK,           new StyleData(NumberStyle.ATK, 100, 100)},
            {NumberStyle.ATK_AURA,      new StyleData(NumberStyle.ATK_AURA, 100, 100)},
            {NumberStyle.MODIFIER_STYLE_DEFAULT, new StyleData(NumberStyle.MODIFIER_STYLE_DEFAULT, 100, 100)},
            {NumberStyle.MODIFIER_STYLE_EXPR, new StyleData(NumberStyle.MODIFIER_STYLE_EXPR, 100, 100)},
            {NumberStyle.WHITE,         new StyleData(NumberStyle.WHITE, 100, 100)},
            {NumberStyle.DMG_NORMAL,    new StyleData(NumberStyle.DMG_NORMAL, 100, 100)},
            {NumberStyle.DMG_SKILL,     new StyleData(NumberStyle.DMG_SKILL, 100, 100)},
            {NumberStyle.YELLOW,        new StyleData(NumberStyle.YELLOW, 100, 100)},

            {NumberStyle.GOLD_PLATE_BLACK54,    new StyleData(NumberStyle.GOLD_PLATE_BLACK54, 54, 54)},
            {NumberStyle.GOLD_PLATE_RED54,      new StyleData(NumberStyle.GOLD_PLATE_RED54, 54, 54)},

            {NumberStyle.WHITE100i,     new StyleData(NumberStyle.WHITE100i, 100, 100)},
            {NumberStyle.SILVER100i,    new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Silver)},
            {NumberStyle.YELLOW100i,    new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Yellow)},
            {NumberStyle.ORANGE100i,    new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Orange)},
            {NumberStyle.GOLD100i,      new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Gold)},
            {NumberStyle.CREAM100i,     new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Cream)},
            {NumberStyle.CHROMIUM100i,  new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Chromium)},
            {NumberStyle.BRONZE100i,    new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Bronze)},
            {NumberStyle.BLACK100i,     new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Color.black)},
            {NumberStyle.YELLOW100g,    new StyleData(NumberStyle.WHITE100g, 100, 100, false, Yellow)},

            {NumberStyle.RED164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, Red164Base, Red164Overlay, Red164Highlight)},
            {NumberStyle.GOLD164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, Gold164Base, Gold164Overlay, Gold164Highlight)},
            {NumberStyle.CHROMIUM164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, Chromium164Base, Chromium164Overlay, Chromium164Highlight)},
            {NumberStyle.BRONZE164,     new StyleData(NumberStyle.WHITE164, 164, 164, false, Bronze164Base, Bronze164Overlay, Bronze164Highlight)},
            {NumberStyle.SILVER164,     new StyleData(NumberStyle.WHITE164, 164, 164, false, Silver164Base, Silver164Overlay, Silver164Highlight)},
            {NumberStyle.PURPLE164,     new StyleData(NumberStyle.WHITE164, 164, 164, false, Purple164Base, Purple164Overlay, Purple164Highlight)},

            {NumberStyle.RED126,        new StyleData(NumberStyle.RED126, 150, 126)},
            {NumberStyle.GREEN126,      new StyleData(NumberStyle.GREEN126, 150, 126)},

            {NumberStyle.LIGHTGREEN100,      new StyleData(NumberStyle.WHITE100, 100, 100, false, LightGreen)},
            {NumberStyle.CREAM100,      new StyleData(NumberStyle.WHITE100, 100, 100, false, Cream)},
            {NumberStyle.BROWN100,      new StyleData(NumberStyle.WHITE100, 100, 100, false, Brown)},
            {NumberStyle.SKYBLUE100i,      new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, SkyBlue)},
            {NumberStyle.BLUE100i,      new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, Blue100i)},
            {NumberStyle.CLASS_SIMBOL_SILVER,        new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, ClassSimbolSilver)},
            {NumberStyle.CLASS_SIMBOL_YELLOW,        new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, ClassSimbolYellow)},
            {NumberStyle.CLASS_SIMBOL_PURPLE,      new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, ClassSimbolPurple)},
            {NumberStyle.CLASS_SIMBOL_RED,      new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, ClassSimbolRed)},

            {NumberStyle.CLASS_DIAMOND164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, ClassDiamond164Base, ClassDiamond164Overlay, ClassDiamond164Highlight)},
            {NumberStyle.CLASS_PLATINUM164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, ClassPlatinum164Base, ClassPlatinum164Overlay, ClassPlatinum164Highlight)},
            {NumberStyle.CLASS_GOLD164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, ClassGold164Base, ClassGold164Overlay, ClassGold164Highlight)},
            {NumberStyle.CLASS_SILVER164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, ClassSilver164Base, ClassSilver164Overlay, ClassSilver164Highlight)},
            {NumberStyle.CLASS_BRONZE164,   new StyleData(NumberStyle.WHITE164, 164, 164, false, ClassBronze164Base, ClassBronze164Overlay, ClassBronze164Highlight)},

            {NumberStyle.CLASS_TEXT_DIAMOND164,   new StyleData(NumberStyle.CLASS_TEXT, 164, 164, false, ClassDiamond164Base, ClassDiamond164Overlay, ClassDiamond164Highlight)},
            {NumberStyle.CLASS_TEXT_PLATINUM164,   new StyleData(NumberStyle.CLASS_TEXT, 164, 164, false, ClassPlatinum164Base, ClassPlatinum164Overlay, ClassPlatinum164Highlight)},
            {NumberStyle.CLASS_TEXT_GOLD164,   new StyleData(NumberStyle.CLASS_TEXT, 164, 164, false, ClassGold164Base, ClassGold164Overlay, ClassGold164Highlight)},
            {NumberStyle.CLASS_TEXT_SILVER164,   new StyleData(NumberStyle.CLASS_TEXT, 164, 164, false, ClassSilver164Base, ClassSilver164Overlay, ClassSilver164Highlight)},
            {NumberStyle.CLASS_TEXT_BRONZE164,   new StyleData(NumberStyle.CLASS_TEXT, 164, 164, false, ClassBronze164Base, ClassBronze164Overlay, ClassBronze164Highlight)},

            {NumberStyle.CLASS_BATTLE_RECORD100i,        new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, ClassBattleRecord100)},

            {NumberStyle.HYDRANGEA_BLUE100g,      new StyleData(NumberStyle.WHITE100g, 100, 100, false, HydrangeaBlue)},
            {NumberStyle.CLASS_DIAMOND100i,      new StyleData(NumberStyle.WHITE100ibase, 100, 100, false, ClassDiamond100)}, 
            {NumberStyle.BATTLE_COIN100,            new StyleData(NumberStyle.WHITE100, 100, 100, false, BattleCoin100)},
            {NumberStyle.SUNRISE54,      new StyleData(NumberStyle.SUNRISE54, 54, 54)},
            {NumberStyle.SUNRISE_WHITE,  new StyleData(NumberStyle.SUNRISE54, 54, 54)},
            {NumberStyle.SUNRISE_DARK,   new StyleData(NumberStyle.SUNRISE54, 54, 54, false, GrayBase)},
            {NumberStyle.WHITE_MASK,      new StyleData(NumberStyle.WHITE84I, 100, 84, false, WhiteOverlay, WhiteOverlay)},
        };

        /// <summary>
        /// Whole strings that _Update draws as one clip created from the SWF and stopped at the
        /// frame named by the string, rather than glyph by glyph. The match is exact and case
        /// sensitive, so any other spelling goes through the per-character switch.
        /// </summary>
        static readonly HashSet<string> exceptional_texts = new HashSet<string>() {
            "max",
            "lv",
            "pt",
            "minus",
            "ranking",
            "streak",
            "win",
            "provisional",
            "Di_0","Di_1","Di_2","Di_3",
            "Pl_0","Pl_1","Pl_2","Pl_3",
            "Go_0","Go_1","Go_2","Go_3",
            "Si_0","Si_1","Si_2","Si_3",
            "Br_0","Br_1","Br_2","Br_3"
        };

        /// <summary>
        /// Kerning table for glyph sets not in italicStyleList. It is static, so every instance
        /// shares it, and it must be set before any text of two or more glyphs is arranged.
        /// </summary>
        public static KerningParameters Params { get; protected set; }
        /// <summary>
        /// Kerning table for glyph sets listed in italicStyleList.
        /// </summary>
        public static KerningParameters ParamsItalic { get; protected set; }
        
        /// <summary>
        /// Replaces both shared tables at once; displays already laid out keep their positions
        /// until they next run Arrange.
        /// </summary>
        public static void SetKerningParameters(KerningParameters param, KerningParameters paramitalic) {
            Params = param;
            ParamsItalic = paramitalic;
        }

        /// <summary>
        /// Factory that builds the display and adds it to the CONTENT layer. Its defaults, LEFT and
        /// a letter space of 1, differ from the constructor's RIGHT and 0.
        /// </summary>
        public static BitmapFontDisplay Create(NumberStyle style, Align align = Align.LEFT, float letterSpace = 1f) {
            var display = new BitmapFontDisplay(style, align, letterSpace);
            UniSWFUtils.AddToDisplayList(display, false, Layer.CONTENT);
            return display;
        }

        /// <summary>
        /// Same as the other factory, but the glyph SWF is given instead of being chosen from the
        /// style.
        /// </summary>
        public static BitmapFontDisplay Create(string[] pathAndSwfName, NumberStyle style, Align align = Align.LEFT, float letterSpace = 1f) {
            var display = new BitmapFontDisplay(pathAndSwfName, style, align, letterSpace);
            UniSWFUtils.AddToDisplayList(display, false, Layer.CONTENT);
            return display;
        }

        /// <summary>
        /// Count of spacing codes written by the last _Update; Kerning walks this many glyphs. It
        /// stays 0 for whole-word texts, which therefore get no kerning.
        /// </summary>
        private int kerningInfoLength = 0;
        /// <summary>
        /// One spacing code per glyph in string order: the digit value 0 to 9 for digits, 10 for a
        /// dot, 11 for a minus and 12 for other symbols. Codes of 10 or more make Arrange use the
        /// clip's measured width, and the codes also index the kerning tables. The array is
        /// replaced by one of string length when its 32 slots are too few, and it is never shrunk.
        /// </summary>
        private int[] kerningInfo = new int[32];
        /// <summary>
        /// Holder for display objects added through AddLabel. It lives inside container, is put
        /// back after each _Update and is left out of Arrange's list, and its width counts toward
        /// Width.
        /// </summary>
        public DisplayObjectContainer Label { get; private set; }
        /// <summary>
        /// Parent of every glyph clip and of Label. Size scales this node, so glyph positions are
        /// computed in unscaled glyph units.
        /// </summary>
        private DisplayObjectContainer container;

        /// <summary>
        /// Glyph set whose clips are fetched. It usually comes from styleDataMap but is forced to
        /// Style when the SWF is BATTLE_CLEAR.
        /// </summary>
        private NumberStyle BaseStyle;
        /// <summary>
        /// Glyph box size: half of it is the advance for digits, and kerning offsets are multiples
        /// of it.
        /// </summary>
        private int ResourceSize;
        /// <summary>
        /// Reference size that the Size property divides by to get the container scale.
        /// </summary>
        private int ScaleSize;
        private string[] pathAndSwfName;
        private bool hasOutline;
        private bool hasOverlay;
        private bool hasHighlight;
        /// <summary>
        /// Selects the single-layer drawing path in GotoAndStopWithSetColor; set once in Build.
        /// </summary>
        private bool isExceptionalStyle;
        private Color baseColor = Color.white;
        private Color overlayColor = Color.white;
        private Color highlightColor = Color.white;

        /// <summary>
        /// Picks the glyph SWF from the style: YELLOW61 uses BATTLE_CLEAR, GOLD164 and RED164 use
        /// MAIN_NUMBERS, and everything else uses COMMON_NUMBER. Unlike Create, this does not add
        /// the display to any layer.
        /// </summary>
        public BitmapFontDisplay(NumberStyle style, Align align = Align.RIGHT, float letterSpace = 0) {
            if (style == NumberStyle.YELLOW61) {
                pathAndSwfName = LinkageSWF.BATTLE_CLEAR;
            } else if (style == NumberStyle.GOLD164 || style == NumberStyle.RED164) {
                pathAndSwfName = LinkageSWF.MAIN_NUMBERS;
            } else {
                pathAndSwfName = LinkageSWF.COMMON_NUMBER;
            }

            Build(style, align, letterSpace);
        }

        /// <summary>
        /// Uses the given SWF as is. Passing the exact LinkageSWF.BATTLE_CLEAR array turns on the
        /// battle-clear handling in Build.
        /// </summary>
        public BitmapFontDisplay(string[] pathAndSwfName,  NumberStyle style, Align align = Align.RIGHT, float letterSpace = 0) {
            this.pathAndSwfName = pathAndSwfName;
            Build(style, align, letterSpace);
        }

        /// <summary>
        /// Public style as requested; the glyph set actually fetched is BaseStyle, which can
        /// differ.
        /// </summary>
        public NumberStyle Style { get; private set; }
        /// <summary>
        /// Changing Align does not move existing glyphs until the next text update or Arrange call.
        /// </summary>
        public Align Align { get; set; }

        /// <summary>
        /// Copies the style's resolved data into fields. An unmapped style draws its own glyph set
        /// with no layers and white tints. It takes both sizes from the first run of digits in its
        /// lowercased name, so a name ending in 54 gives 54, and a name with no digits throws.
        /// </summary>
        void SetStyle(NumberStyle style) {
            Style = style;
            if (styleDataMap.ContainsKey(Style)) {
                var data = styleDataMap[Style];
                BaseStyle = data.baseStyle;
                ResourceSize = data.size;
                ScaleSize = data.scale;
                hasOutline = data.hasOutline;
                hasOverlay = data.hasOverlay;
                hasHighlight = data.hasHighlight;
                baseColor = data.baseColor;
                overlayColor = data.overlayColor;
                highlightColor = data.highlightColor;
            } else {
                BaseStyle = Style;

                hasHighlight = hasOutline = hasOverlay = false;
                highlightColor = baseColor= overlayColor= Color.white;

                var m = Regex.Match(Style.ToString().ToLower(), "\\d+");
                if (m.Success) {
                    ScaleSize = ResourceSize = int.Parse(m.Value);
                } else {
                    throw new Exception("invalid number style.");
                }
            }
        }

        /// <summary>
        /// Creates container and Label, then resolves the style. The order matters: SetStyle must
        /// run before the BATTLE_CLEAR override, which it would otherwise overwrite.
        /// isExceptionalStyle then reads the final Style.
        /// </summary>
        void Build(NumberStyle style, Align align = Align.RIGHT, float letterSpace = 0) {
            container = new DisplayObjectContainer();
            addChild(container);

            Label = new DisplayObjectContainer();
            Label.name = "label";
            container.addChild(Label);
            _letterSpace = letterSpace;
            Align = align;
            SetStyle(style);
            // Array reference comparison, so only the LinkageSWF.BATTLE_CLEAR instance itself
            // matches, not an equal copy. Those clips come from the style's own glyph set,
            // ignoring the mapped base style.
            if (pathAndSwfName == LinkageSWF.BATTLE_CLEAR)
            {
                BaseStyle = Style;
            }
            // Battle-clear glyphs are treated as single-layer clips whatever their style.
            isExceptionalStyle = exceptionList.Contains(Style) || pathAndSwfName == LinkageSWF.BATTLE_CLEAR;
        }

        /// <summary>
        /// Detaches from the display list and returns every MovieClip under container to the pool
        /// before clearing it. Label is removed along with the clips.
        /// </summary>
        public virtual void Destroy() {
            UniSWFUtils.RemoveFromDisplayList(this);
            UniSWFUtils.getAllChildren<MovieClip>(container).ForEach(BitmapFontMCPool.Instance.CheckIn);
            container.removeAllChildren();
        }

        /// <summary>
        /// Clears only Label's children; the glyphs and Label itself stay in place.
        /// </summary>
        public void RemoveLabel() {
            Label.removeAllChildren();
        }

        /// <summary>
        /// Draws every child with the blend mode (a pumpkin.display.BlendMode value).
        /// </summary>
        public void setBlendmodeChildren(int mode) {
            getAllChildren<DisplayObject>().ForEach(d => d.blendMode = mode);
        }

        /// <summary>
        /// Resets the x of d to 0 before adding it to Label, so a position set earlier is lost; set
        /// x after this call.
        /// </summary>
        public DisplayObject AddLabel(DisplayObject d) {
            d.x = 0;

            Label.addChild(d);

            return d;
        }

        private float size;
        /// <summary>
        /// Sets the container scale so glyphs drawn at ScaleSize appear at Size, multiplied by
        /// Screen.width / 1024 when AutoScale is on. For example, ScaleSize 84 and Size 42 give
        /// 0.5, and on a 2048-wide screen with AutoScale the result is 1.0. AutoScale is read only
        /// here, so toggling it takes effect on the next Size assignment.
        /// </summary>
        public float Size {
            get {
                return this.size;
            }
            set {
                this.size = value;
                float autoScale = AutoScale ? Screen.width / 1024f : 1;
                container.scaleY = container.scaleX = (this.size / ScaleSize) * autoScale;
            }
        }

        /// <summary>
        /// Last value given to Num; String and Char leave it unchanged.
        /// </summary>
        int num;

        /// <summary>
        /// Rotation copied onto every glyph by Arrange; a change shows on the next layout.
        /// </summary>
        public float CharRotation { get; set; }
        /// <summary>
        /// Signed extent of the glyph row from Arrange, in unscaled units. It is positive for LEFT
        /// and CENTER and negative for RIGHT, where glyphs run leftward from 0.
        /// </summary>
        public int NumWidth { get; private set; }
        /// <summary>
        /// Larger of the row's absolute extent and Label's width, rounded. NumWidth leaves out
        /// kerning offsets and the container scale.
        /// </summary>
        public int Width {
            get {
                return Mathf.RoundToInt(Mathf.Max(Mathf.Abs(NumWidth), Label.width));
            }
        }

        public bool AutoScale { get; set; }

        /// <summary>
        /// Redraws the glyphs from the string. Every character must be a digit or a mapped symbol,
        /// unless the whole string is one of exceptional_texts.
        /// </summary>
        public string String {
            set {_Update(value); }
        }

        /// <summary>
        /// Draws a single character through the same path as String.
        /// </summary>
        public char Char {
            set {_Update(value.ToString()); }
        }

        /// <summary>
        /// Stores the value and redraws it from its decimal ToString, so a negative number starts
        /// with the minus glyph.
        /// </summary>
        public int Num {
            get {
                return this.num;
            }
            set {
                num = value;
                _Update(num.ToString());
            }
        }

        float _letterSpace;
        /// <summary>
        /// Multiplier on each advance and each kerning offset; setting it lays the current glyphs
        /// out again at once. At 0, the LEFT and CENTER advances and every kerning offset are 0.
        /// </summary>
        public float LetterSpace {
            get {
                return this._letterSpace;
            }
            set {
                this._letterSpace = value;
                Arrange();
            }
        }

        /// <summary>
        /// Frames and tints a glyph clip at pos, which is a frame label or a frame number, once per
        /// clip. The name serves as a marker, so a clip already named initialized is returned with
        /// whatever frame and tint it has.
        /// </summary>
        MovieClip GotoAndStopWithSetColor<T>(MovieClip mc, T pos) {
            if(mc.name == "initialized") {
                return mc;
            }
            // Single-layer clips: the whole clip changes frame, and a white base color leaves the
            // clip's own colors alone.
            if(isExceptionalStyle) {
                mc.gotoAndStop(pos);
                if(baseColor != Color.white) {
                    mc.colorTransform = baseColor;
                }
            } else {
                // Layered clips: the base child always gets the base tint, white included. Every
                // enabled layer is stopped at the same frame so the layers stay aligned, and each
                // named child must exist when its flag is on.
                var bg = mc.getChildByName<MovieClip>("base");

                bg.colorTransform = baseColor;

                bg.gotoAndStop(pos);

                if(hasOverlay) {
                    var fg = mc.getChildByName<MovieClip>("overlay");
                    fg.gotoAndStop(pos);
                    fg.colorTransform = overlayColor;
                }

                // The outline layer changes frame but keeps its own colors, since StyleData
                // carries no outline tint.
                if (hasOutline) {
                    var fg = mc.getChildByName<MovieClip>("outline");
                    fg.gotoAndStop(pos);
                }

                if (hasHighlight) {
                    var fg = mc.getChildByName<MovieClip>("highlight");
                    fg.gotoAndStop(pos);
                    fg.colorTransform = highlightColor;
                }
            }
            mc.name = "initialized";
            return mc;
        }

        /// <summary>
        /// Takes a glyph clip for this key from BitmapFontMCPool, passing the glyph set, the public
        /// style and the SWF. _Update and Destroy return clips to the same pool.
        /// </summary>
        MovieClip GetMC(string key) {
            return BitmapFontMCPool.Instance.CheckOut(BaseStyle, Style, key, pathAndSwfName);
        }

        /// <summary>
        /// Rebuilds the glyph row for numStr. Old clips go back to the pool, container is emptied
        /// and Label is put back, and then one whole-word clip or one clip per character is added.
        /// Each character also writes a spacing code to kerningInfo, and Arrange lays the clips
        /// out. An empty string leaves only Label.
        /// </summary>
        void _Update(string numStr) {
            // Clips must be checked in before removeAllChildren, which would leave nothing to
            // collect.
            UniSWFUtils.getAllChildren<MovieClip>(container).ForEach(BitmapFontMCPool.Instance.CheckIn);
            container.removeAllChildren();
            // removeAllChildren also detached Label, so it is re-added here, ahead of the new
            // glyphs.
            container.addChild(Label);

            kerningInfoLength = 0;

            // Whole-word match: a fresh clip is created from the SWF under the glyph set's
            // lowercased name and stopped at the frame labelled numStr. No spacing codes are
            // written.
            if(exceptional_texts.Contains(numStr)) {
                var mc = LinkageSWF.CreateMovieClip(pathAndSwfName, BaseStyle.ToString().ToLower());
                GotoAndStopWithSetColor(mc, numStr);
                mc.x = -ResourceSize / 2;
                container.addChild(mc);
            } else {

                int len = numStr.Length;
                if(kerningInfo.Length < len) {
                    kerningInfo = new int[len];
                }

                for (int i = 0; i < len; ++i) {
                    var ch = numStr[i];
                    MovieClip mc;

                    // Default spacing code 12 for symbols; the minus, dot and digit cases
                    // overwrite it.
                    kerningInfo[kerningInfoLength] = 12;

                    // Some letters stand for word or symbol glyphs: 'l' draws lv, 'P' pt, 'R'
                    // ranking, 'x' the multiplication glyph and 'I' infinity. Each case fetches
                    // the clip by key and stops it at the frame of the same name.
                    switch (ch) {
                    case '-':
                        mc = GotoAndStopWithSetColor(GetMC("minus"), "minus");
                        kerningInfo[kerningInfoLength] = 11;
                        break;
                    case '.':
                        mc = GotoAndStopWithSetColor(GetMC("dot"), "dot");
                        kerningInfo[kerningInfoLength] = 10;
                        break;
                    case '+':
                        mc = GotoAndStopWithSetColor(GetMC("plus"), "plus");
                        break;
                    case '/':
                        mc = GotoAndStopWithSetColor(GetMC("slash"), "slash");
                        break;
                    case '!':
                        mc = GotoAndStopWithSetColor(GetMC("exclamation"), "exclamation");
                        break;
                    case ' ':
                        mc = GotoAndStopWithSetColor(GetMC("space"), "space");
                        break;
                    case 'R':
                        mc = GotoAndStopWithSetColor(GetMC("ranking"), "ranking");
                        break;
                    case 'W':
                        mc = GotoAndStopWithSetColor(GetMC("win"), "win");
                        break;
                    case 'l':
                        mc = GotoAndStopWithSetColor(GetMC("lv"), "lv");
                        break;
                    case 'P':
                        mc = GotoAndStopWithSetColor(GetMC("pt"), "pt");
                        break;
                    case 'S':
                        mc = GotoAndStopWithSetColor(GetMC("streak"), "streak");
                        break;
                    case 'N':
                        mc = GotoAndStopWithSetColor(GetMC("N"), "N");
                        break;
                    case 'o':
                        mc = GotoAndStopWithSetColor(GetMC("o"), "o");
                        break;
                    case '%':
                        mc = GotoAndStopWithSetColor(GetMC("percent"), "percent");
                        break;
                    case '(':
                        mc = GotoAndStopWithSetColor(GetMC("parenthesis-left"), "parenthesis-left");
                        break;
                    case ')':
                        mc = GotoAndStopWithSetColor(GetMC("parenthesis-right"), "parenthesis-right");
                        break;
                    case ':':
                        mc = GotoAndStopWithSetColor(GetMC("colon"), "colon");
                        break;
                    case 'x':
                        mc = GotoAndStopWithSetColor(GetMC("mult"), "mult");
                        break;
                    case '?':
                        mc = GotoAndStopWithSetColor(GetMC("question"), "question");
                        break;
                    case 'I':
                        mc = GotoAndStopWithSetColor(GetMC("infinity"), "infinity");
                        break;
                    default:
                        // Any other character must be a digit, or int.Parse throws
                        // FormatException. Digit d is stopped at frame d + 1, so '0' shows frame
                        // 1, and its spacing code is d itself.
                        mc = GotoAndStopWithSetColor(GetMC(ch.ToString()), int.Parse(ch.ToString()) + 1);
                        kerningInfo[kerningInfoLength] = int.Parse(ch.ToString());
                        break;
                    }
                    kerningInfoLength++;

                    mc.x = -ResourceSize / 2;
                    container.addChild(mc);
                }
            }

            // Arrange reads the kerningInfo and kerningInfoLength written above, so it must come
            // after the loop.
            Arrange();
        }

        /// <summary>
        /// Places every container child except Label in a row, starting the cursor at 0 and
        /// advancing it by UpdateCursor for each glyph. LEFT places and then advances. RIGHT
        /// advances and then places from the reversed list, so glyphs run leftward from the last
        /// character. CENTER lays out like LEFT and then shifts back by half the width. Kerning is
        /// applied last, on top of these positions.
        /// </summary>
        public void Arrange() {
            var list = UniSWFUtils.getAllChildren<DisplayObject>(container).Where(d => d != Label).ToList();

            int cursor = 0;
            int pos = 0;
            // id maps the loop position to the glyph's index in string order so the right spacing
            // code is read. It counts forward for LEFT and CENTER, and from Count - 1 down to 0
            // for RIGHT, whose list is reversed.
            Func<int> id = () => pos++;
            if (Align == Align.RIGHT) {
                id = () => list.Count - (++pos);
                list.Reverse();
            }

            foreach (var item in list) {
                // Codes of 10 and up (dot, minus and symbols) advance by the clip's measured
                // width; digits advance by half the glyph box.
                bool use_width = kerningInfo[id()] >= 10;
                if (Align == Align.RIGHT) {
                    cursor += UpdateCursor(item, cursor, use_width);
                }
                item.x = cursor;
                item.rotation = CharRotation;
                if (Align == Align.LEFT || Align == Align.CENTER) {
                    cursor += UpdateCursor(item, cursor, use_width);
                }
            }

            // For RIGHT this is negative, with the row spanning from NumWidth to 0.
            NumWidth = cursor;

            // Example: two digits of width 50 give NumWidth 100, so glyphs at 0 and 50 move to -50
            // and 0. Integer halving drops the remainder for odd widths.
            if (Align == Align.CENTER) {
                int sp = NumWidth / 2;
                foreach (var item in list) {
                    item.x -= sp;
                }
            }

            // Kerning runs after the centering shift, so its offsets are not re-centered.
            Kerning(list);
        }

        /// <summary>
        /// Returns the signed step for one glyph: round(width × letter space) forward for LEFT and
        /// CENTER. For RIGHT it is the full width backward while the cursor is 0 and the scaled
        /// width after that. Example with ResourceSize 100, letter space 1, RIGHT and the string
        /// 12: '2' gets -50 and sits at -50, then '1' gets -50 and sits at -100.
        /// </summary>
        int UpdateCursor(DisplayObject mc, int cursor, bool useWidth = false) {
            int sp = 0;
            // ResourceSize / 2 is integer division before rounding, so an odd size such as 27
            // gives 13.
            int width = mc != null ? Mathf.RoundToInt(useWidth ? mc.width : ResourceSize/2) : 0;
            int charSp = Mathf.RoundToInt(width * _letterSpace);
            switch (Align) {
            case Align.LEFT:
            case Align.CENTER:
                sp += mc != null ? charSp : 0;
                break;
            case Align.RIGHT:
                sp -= cursor!=0 ? charSp : width;
                break;
            }
            return sp;
        }

        /// <summary>
        /// Shifts each glyph after the first by the table entry for its neighbouring pair, indexed
        /// [left code][right code] in both branches and multiplied by ResourceSize and letter
        /// space. Offsets build up in a running total, so later glyphs move with earlier ones, and
        /// positive entries widen a gap. Example with LEFT, ResourceSize 100, letter space 1 and an
        /// entry of 0.1: the second glyph and every glyph after it move 10 to the right.
        /// </summary>
        void Kerning(List<DisplayObject> list) {
            // The table follows the glyph set, not the public style.
            var param = italicStyleList.Contains(BaseStyle) ? ParamsItalic : Params;
            DisplayObject item = null;
            float cursor = 0f;
            float sp = 0f;
            int first = 0;
            int second = 0;
            // The list is reversed here, so list[i] is the glyph at string index kerningInfoLength
            // - 1 - i, and the glyph placed just before it sits to its right.
            if(Align == Align.RIGHT) {
                for (int i = 1; i < kerningInfoLength; ++i) {
                    item = list[i];
                    item.x += cursor;

                    //右詰めの場合は一個後ろの数字とのカーニングを設定する。
                    first = kerningInfo[kerningInfoLength - i - 1];
                    second = kerningInfo[kerningInfoLength - i];
                    sp = ResourceSize * param[first][second]* _letterSpace;

                    item.x -= sp;
                    cursor -= sp;
                }
            } else {
                // String order: list[i] follows list[i - 1], and the negated offset and the
                // subtraction cancel, so a positive entry moves the glyph right.
                for (int i = 1; i < kerningInfoLength; ++i) {
                    item = list[i];
                    item.x += cursor;

                    first = kerningInfo[i];
                    second = kerningInfo[i-1];
                    sp = -ResourceSize * param[second][first] * _letterSpace;

                    item.x -= sp;
                    cursor -= sp;
                }
            }
        }

        /// <summary>
        /// Returns a routine that animates Num from begin to end linearly over time seconds after
        /// delay, redrawing the glyphs on each tween update. Equal values yield an empty routine
        /// without setting Num. Example: from 10 to 20, a tween value of 0.5 shows 15; a lower end
        /// counts down.
        /// </summary>
        public IEnumerator CountUp(int begin, int end, float delay = 0f, float time = 0.7f) {
            if (begin == end) {
                return Routine.Empty();
            }

            var diff = end - begin;

            return Routine.Tween(Tween.Create(0f, 1f, time, delay, Easing.linear)
                .OnUpdate(v => Num = begin + Mathf.RoundToInt(v * diff))
            );
        }

    }
}
