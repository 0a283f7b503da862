/*
 * Acts as a shared style sheet for the UI: fixed font names and palette colors are built once
 * during type initialization, and a text format for every FMT value is precomputed into a cache.
 * Callers either fetch a cached preset through GetTextFormat_JP or CreateTF(FMT), or build one-off
 * formats and fields with CreateTF, CreateFormat and CreateField. CreateShadowText puts two
 * CreateTF fields with the same text into one container, offset so one acts as a shadow. All state
 * is static, and the format cache is only written by the static constructor, so presets are ready
 * as soon as the class is first touched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Common
{
    using pumpkin.display;
    using pumpkin.swf;
    using pumpkin.text;

    /// <summary>
    /// ReversidTextFormat.
    /// css相当
    /// </summary>
    public static class ReversidText
    {
        //======================================================================
        // フォント
        //======================================================================
        // 固定
        public static readonly string FONT_MINCYO           = FontFace.MODEMIN;
        /// <summary>
        /// These string fields copy FontFace values when the class initializes, but CreateFormat_JP
        /// reads FontFace directly, so editing these assignments leaves the cached presets
        /// unchanged.
        /// </summary>
        public static readonly string FONT_GOTHIC           = FontFace.RODIN;
        public static readonly string FONT_NUMBER           = FontFace.MARVERICK;
        public static readonly string FONT_NUMBER_ITALIC    = FontFace.MARVERICK_ITALIC;


        //----------------------------------------------------------------------
        #region メインカラー
        //----------------------------------------------------------------------
        // 赤
        public static readonly Color COLOR_RED_BASIC    = ColorUtils.HexToColor(0xE60012);
        /// <summary>
        /// Palette entries are converted once by ColorUtils.HexToColor from six-digit hex literals,
        /// and being static readonly they are never reassigned afterwards.
        /// </summary>
        public static readonly Color COLOR_RED          = ColorUtils.HexToColor(0xDF4F46);

        // 黄
        public static readonly Color COLOR_YELLOW_LIGHT = ColorUtils.HexToColor(0xEFE840);
        public static readonly Color COLOR_YELLOW       = ColorUtils.HexToColor(0xE5C839);
        public static readonly Color COLOR_YELLOW_DARK  = ColorUtils.HexToColor(0xF5C432);
        public static readonly Color COLOR_LIME         = ColorUtils.HexToColor(0x8FC31F);
        public static readonly Color COLOR_YELLOW_BASIC = ColorUtils.HexToColor(0xFFFF00);
        public static readonly Color COLOR_YELLOW_ULTRA_LIGHT   = ColorUtils.HexToColor(0xFDF2C8);
                
        // 茶色
        public static readonly Color COLOR_BROWN_ULTRA_DARK     = ColorUtils.HexToColor(0x181716);
        public static readonly Color COLOR_BROWN_DARK           = ColorUtils.HexToColor(0x271F1C);
        public static readonly Color COLOR_BROWN                = ColorUtils.HexToColor(0x87756F);
        public static readonly Color COLOR_BROWN_LIGHT          = ColorUtils.HexToColor(0xC5B593);
        public static readonly Color COLOR_BROWN_ULTRA_LIGHT    = ColorUtils.HexToColor(0xE6DECA);
        public static readonly Color COLOR_BROWN_ULTRA_LIGHT2   = ColorUtils.HexToColor(0xF5EAD4);
        public static readonly Color COLOR_BROWN_RANK           = ColorUtils.HexToColor(0xB6AC94);
                
        // 銀色
        public static readonly Color COLOR_SILVER       = ColorUtils.HexToColor(0xC4C2BA);
        public static readonly Color COLOR_GRAY_DARK    = ColorUtils.HexToColor(0x1D1C1B);
        public static readonly Color COLOR_GRAY_LIGHT   = ColorUtils.HexToColor(0xB4B1AE);
        public static readonly Color COLOR_YELLOW_GRAY  = ColorUtils.HexToColor(0x928A7D);
        public static readonly Color BLACK              = ColorUtils.HexToColor(0x17130F);

        // 金色
        public static readonly Color COLOR_GOLD         = ColorUtils.HexToColor(0xE6B720);
        public static readonly Color COLOR_GOLD_DARK    = ColorUtils.HexToColor(0xF69600);
                
        // 神魔ドラ
        public static readonly Color COLOR_GOD      = ColorUtils.HexToColor(0xE2D456);
        public static readonly Color COLOR_DEMON    = ColorUtils.HexToColor(0xA464FC);
        /// <summary>
        /// Built from the same literal as COLOR_RED, so the two colors are equal; changing one
        /// literal does not change the other field.
        /// </summary>
        public static readonly Color COLOR_DRAGON   = ColorUtils.HexToColor(0xDF4F46);

        // スタミナ
        public static readonly Color COLOR_STAMINA       = ColorUtils.HexToColor(0x5DB67C);
        public static readonly Color COLOR_STAMINA_OVER  = ColorUtils.HexToColor(0xEB6100);
        public static readonly Color COLOR_STAMINA_ZERO  = ColorUtils.HexToColor(0xF03772);

        // スカイブルー
        public static readonly Color COLOR_SKYBLUE      = ColorUtils.HexToColor(0x0098D7);

        // ピンク
        public static readonly Color COLOR_PINK         = ColorUtils.HexToColor(0x00A925);

        // 薄黄緑
        public static readonly Color COLOR_LIGHT_GREEN  = ColorUtils.HexToColor(0xE4003E);

        #endregion
        //----------------------------------------------------------------------


        //----------------------------------------------------------------------
        #region クラスアイコン用
        //----------------------------------------------------------------------

        // 下地                                                              
        public static readonly Color COLOR_CLASS_ICON_BASE_BRONZE   = new Color(194 / 255f, 94 / 255f, 16 / 255f);   // ブロンズ
        /// <summary>
        /// Class-icon colors divide 0–255 channel values by 255f to get the 0–1 floats Unity's
        /// Color takes, e.g. 194 / 255f ≈ 0.761; the f suffix matters, since 194 / 255 in integer
        /// math would be 0. The three-argument constructor leaves alpha at 1.
        /// </summary>
        public static readonly Color COLOR_CLASS_ICON_BASE_SILVER   = new Color(101 / 255f, 98 / 255f, 98 / 255f);   // シルバー
        public static readonly Color COLOR_CLASS_ICON_BASE_GOLD     = new Color(199 / 255f, 122 / 255f, 0 / 255f);    // ゴールド
        public static readonly Color COLOR_CLASS_ICON_BASE_PLATINUM = new Color(98 / 255f, 111 / 255f, 119 / 255f);  // プラチナ
        public static readonly Color COLOR_CLASS_ICON_BASE_DIAMONDE = new Color(205 / 255f, 243 / 255f, 249 / 255f); // ダイヤモンド

        // オーバーレイ                                                      
        public static readonly Color COLOR_CLASS_ICON_OVERLAY_BRONZE   = new Color(238 / 255f, 191 / 255f, 127 / 255f);   // ブロンズ
        /// <summary>
        /// The fourth argument sets alpha, so this overlay is 0.8 opaque while the overlays around
        /// it are fully opaque.
        /// </summary>
        public static readonly Color COLOR_CLASS_ICON_OVERLAY_SILVER   = new Color(255 / 255f, 255 / 255f, 255 / 255f, 0.8f); // シルバー
        public static readonly Color COLOR_CLASS_ICON_OVERLAY_GOLD     = new Color(255 / 255f, 221 / 255f, 138 / 255f);   // ゴールド
        public static readonly Color COLOR_CLASS_ICON_OVERLAY_PLATINUM = new Color(255 / 255f, 255 / 255f, 255 / 255f);   // プラチナ
        public static readonly Color COLOR_CLASS_ICON_OVERLAY_DIAMONDE = new Color(252 / 255f, 252 / 255f, 252 / 255f);   // ダイヤモンド

        // ハイライト                                                        
        public static readonly Color COLOR_CLASS_ICON_HIGHLIGHT_BRONZE   = new Color(225 / 255f, 179 / 255f, 114 / 255f); // ブロンズ
        public static readonly Color COLOR_CLASS_ICON_HIGHLIGHT_SILVER   = new Color(185 / 255f, 185 / 255f, 185 / 255f); // シルバー
        /// <summary>
        /// Alpha 0.7 here and 0.9 on the diamond highlight make these two highlights partly
        /// transparent; the others are opaque.
        /// </summary>
        public static readonly Color COLOR_CLASS_ICON_HIGHLIGHT_GOLD     = new Color(255 / 255f, 249 / 255f, 235 / 255f, 0.7f); // ゴールド
        public static readonly Color COLOR_CLASS_ICON_HIGHLIGHT_PLATINUM = new Color(164 / 255f, 178 / 255f, 188 / 255f); // プラチナ
        public static readonly Color COLOR_CLASS_ICON_HIGHLIGHT_DIAMONDE = new Color(255 / 255f, 255 / 255f, 255 / 255f, 0.9f); // ダイヤモンド

        #endregion
        //----------------------------------------------------------------------


        //----------------------------------------------------------------------
        #region クラス（階級）カラー
        //----------------------------------------------------------------------
        public static readonly Color COLOR_CLASS_BRONZE_DARK    = ColorUtils.HexToColor(0xD97C2F);
        /// <summary>
        /// The _DARK and _LIGHT groups are parallel sets with one entry per rank, bronze through
        /// diamond, in the same order.
        /// </summary>
        public static readonly Color COLOR_CLASS_SILVER_DARK    = ColorUtils.HexToColor(0xB0B0B0);
        public static readonly Color COLOR_CLASS_GOLD_DARK      = ColorUtils.HexToColor(0xCD982C);
        public static readonly Color COLOR_CLASS_PLATINUM_DARK  = ColorUtils.HexToColor(0xA6BACB);
        public static readonly Color COLOR_CLASS_DIAMOND_DARK   = ColorUtils.HexToColor(0xC2D4E4);

        public static readonly Color COLOR_CLASS_BRONZE_LIGHT   = ColorUtils.HexToColor(0xE4AB7C);
        public static readonly Color COLOR_CLASS_SILVER_LIGHT   = ColorUtils.HexToColor(0xCECDCB);
        public static readonly Color COLOR_CLASS_GOLD_LIGHT     = ColorUtils.HexToColor(0xEED095);
        public static readonly Color COLOR_CLASS_PLATINUM_LIGHT = ColorUtils.HexToColor(0xCCD1DA);
        public static readonly Color COLOR_CLASS_DIAMOND_LIGHT  = ColorUtils.HexToColor(0xD6E5F1);
        #endregion
        //----------------------------------------------------------------------


        //----------------------------------------------------------------------
        #region battle
        //----------------------------------------------------------------------

        public static readonly Color COLOR_BATTLE_COIN = ColorUtils.HexToColor(0xFF4C2F);
       
        public static readonly Color COLOR_REVERSE_COIN= ColorUtils.HexToColor(0x00B086);
        #endregion
        //----------------------------------------------------------------------

        //----------------------------------------------------------------------
        #region TextFormat
        //----------------------------------------------------------------------
        private static Dictionary<FMT, TextFormat> formats = new Dictionary<FMT, TextFormat>();

        // 静的コンストラクタ
        static ReversidText()
        {
            // Enum.GetValues yields every declared FMT member, so after this loop each named value
            // has a cached format; a member with no case in CreateFormat_JP still gets an entry,
            // holding only wordWrap and the 1.2 line multiplier.
            foreach(FMT fmt in Enum.GetValues(typeof(FMT)))
            {
                // Dictionary.Add throws on a repeated key, and Enum.GetValues returns one entry
                // per member name, so two FMT names sharing a numeric value would make this static
                // constructor throw and leave the type unusable.
                formats.Add(fmt, CreateFormat_JP(fmt));
            }
        }


        /// <summary>
        /// TextFormat.Defineした（共通プロパティをセットした）Formatを取得
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static TextFormat GetTextFormat_JP(FMT format)
        {
            // Every declared FMT is cached, so the fallback only triggers for values cast from
            // integers outside the enum; e.g. (FMT)999 returns the RODIN_WHITE_32 format.
            return (formats.ContainsKey(format) == true) ? formats[format] : formats[FMT.RODIN_WHITE_32];
        }


        /// <summary>
        /// 影付きテキスト作成
        /// </summary>
        /// <returns></returns>
        public static DisplayObjectContainer CreateShadowText(string fontface, int size, ReversidColor color, ReversidColor color_shadow, string text, int align = 0, int shadowOffset = 2, float leading=1.2f, float letterSpacing = 2)
        {
            DisplayObjectContainer dcn = new DisplayObjectContainer();
            var tf = CreateTF(fontface, size, color, align, leading, letterSpacing);
            // Width is estimated, not measured: size × character count × 1.1, e.g. size 32 and a
            // 5-character text give 176, and height is twice the size, 64. Null text throws here
            // at text.Length; empty text gives zero width.
            tf.width    = size * text.Length * 1.1f;
            tf.height   = size * 2;
            // x is shifted so the container origin becomes the anchor point: for CENTER the field
            // starts at −width/2 (−88 in the example), for RIGHT at −width, otherwise it stays at
            // 0.
            if (align == TextFieldAlign.CENTER)
            {
                tf.x -= tf.width / 2;
            }
            else if (align == TextFieldAlign.RIGHT)
            {
                tf.x -= tf.width;
            }
            tf.text = text;
              
            // The shadow copies the main field's width, height and x so both wrap and align
            // identically, and differs only in color and a y offset of shadowOffset.
            var tf_shadow = CreateTF(fontface, size, color_shadow, align, leading, letterSpacing);
            tf_shadow.width = tf.width;
            tf_shadow.height = tf.height;
            tf_shadow.x = tf.x;
            tf_shadow.y = tf.y + shadowOffset;
            tf_shadow.text = text;
            // The shadow is added first and the main text last, so the main text is the later
            // child; in this Flash-style display list later children are layered on top, so
            // swapping these calls would put the shadow over the text.
            dcn.addChild(tf_shadow);

            dcn.addChild(tf);

            return dcn;
        }


        /// <summary>
        /// TextFieldのみ作成
        /// </summary>
        /// <param name="fontface"></param>
        /// <param name="size"></param>
        /// <param name="color"></param>
        /// <param name="align"></param>
        /// <returns></returns>
        public static UnityTTFBitmapTextField CreateTF(string fontface, int size, ReversidColor color, int align = 0, float leading = 1.2f, float letterSpacing = 2)
        {
            // Builds a fresh format on every call instead of using the cache, with wordWrap always
            // on; the returned field has no width, height or text set, so callers such as
            // CreateShadowText supply them.
            var tf              = new UnityTTFBitmapTextField();
            var fmt             = new TextFormat();
            fmt.swfTTFLineMultiplier = leading;
            fmt.wordWrap        = true;
            fmt.font            = fontface;
            fmt.size            = size;
            fmt.color           = ColorUtils.HexToColor(color);
            fmt.letterSpacing   = letterSpacing;
            fmt.align           = align;
            tf.textFormat       = fmt;

            return tf;
        }


        /// <summary>
        /// 指定フォーマットのTFを取得
        /// </summary>
        public static UnityTTFBitmapTextField CreateTF(FMT format)
        {
            // Reuses the cached preset from GetTextFormat_JP, so an unknown FMT value falls back
            // the same way; no size or position is set on the field.
            var tf  = new UnityTTFBitmapTextField();
            tf.textFormat   = GetTextFormat_JP(format);
            return tf;
        }

        /// <summary>
        /// フォーマット生成
        /// </summary>
        public static TextFormat CreateFormat_JP(FMT format)
        {
            // Every preset starts with wordWrap on and a 1.2 line multiplier; MODEMIN cases keep
            // that multiplier, while RODIN cases override it, e.g. 1.35 for size 34 and 1.1 for
            // the TINY_LINE variant. An FMT with no case returns only these two settings.
            var fmt = new TextFormat();
            fmt.swfTTFLineMultiplier = 1.2f;
            fmt.wordWrap             = true;

            switch (format)
            {
                case FMT.MODEMIN_BLACK_48:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 48;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.BLACK);
                    fmt.letterSpacing = 2;
                    break;


                case FMT.MODEMIN_WHITE_48:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 48;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 2;
                    break;

                case FMT.MODEMIN_BLACK_44:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 44;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.BLACK);
                    fmt.letterSpacing = 2;
                    break;

                case FMT.MODEMIN_BLACK_40:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 40;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.BLACK);
                    fmt.letterSpacing = 2;
                    break;

                // The small size 20 uses letter spacing 1, as MODEMIN_WHITE_35 does;
                // MODEMIN_WHITE_36 and all RODIN presets use 0, the other MODEMIN sizes 2.
                case FMT.MODEMIN_BLACK_20:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 20;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.BLACK);
                    fmt.letterSpacing = 1;
                    break;

                case FMT.MODEMIN_WHITE_44:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 44;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 2;
                    break;

                case FMT.MODEMIN_WHITE_35:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 35;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 1;
                    break;

                case FMT.MODEMIN_WHITE_36:
                    fmt.font    = FontFace.MODEMIN;
                    fmt.size    = 36;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 0;
                    break;

                case FMT.RODIN_WHITE_34:
                    fmt.font    = FontFace.RODIN;
                    fmt.size    = 34;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 0;
                    fmt.swfTTFLineMultiplier = 1.35f;
                    break;
                
                case FMT.RODIN_WHITE_32:
                    fmt.font    = FontFace.RODIN;
                    fmt.size    = 32;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 0;
                    fmt.swfTTFLineMultiplier = 1.31f;
                    break;

                case FMT.RODIN_WHITE_29:
                    fmt.font    = FontFace.RODIN;
                    fmt.size    = 29;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 0;
                    fmt.swfTTFLineMultiplier = 1.4f;
                    break;

                // Same font, size and color as RODIN_WHITE_29; only the tighter 1.1 line
                // multiplier tells the two apart.
                case FMT.RODIN_WHITE_29_TINY_LINE:
                    fmt.font    = FontFace.RODIN;
                    fmt.size    = 29;
                    fmt.color   = ColorUtils.HexToColor(ReversidColor.WHITE);
                    fmt.letterSpacing = 0;
                    fmt.swfTTFLineMultiplier = 1.1f;
                    break;

                }
            return fmt;
        }

        /// <summary>
        /// TextFieldを生成する
        /// </summary>
        public static UnityTTFBitmapTextField CreateField(TextFormat fmt)
        {
            // With a null format the field is returned bare, with no format, multiline flag or
            // height set.
            var tf  = new UnityTTFBitmapTextField();
            if(fmt != null)
            {
                tf.textFormat   = fmt;
                // multiline mirrors the format's wordWrap, so a field built from CreateFormat's
                // default of false stays non-multiline.
                tf.multiline    = tf.textFormat.wordWrap;
                // Height is three times the font size, e.g. 96 for size 32; width is left for the
                // caller to set.
                tf.height       = fmt.size * 3;
            }

            return tf;
        }

        /// <summary>
        /// テキストフォーマットを作成
        /// </summary>
        /// <returns></returns>
        public static TextFormat CreateFormat(string fontName, Color color, float fontSize, int align = TextFieldAlign.LEFT, bool wordWrap = false, float lineHeight = 1.2f)
        {
            // Unlike CreateTF and CreateFormat_JP, wordWrap defaults to false here and
            // letterSpacing is never set.
            var fmt = new TextFormat();
            fmt.font    = fontName;
            fmt.color   = color;
            // The float size is truncated by the cast, not rounded: 30.9 becomes 30.
            fmt.size    = (int)fontSize;
            fmt.align   = align;
            fmt.wordWrap= wordWrap;
            fmt.swfTTFLineMultiplier = lineHeight;
            return fmt;
        }

        #endregion
        //----------------------------------------------------------------------
    }
}
