/*
 * Converts font-tag markup into plain text plus per-character colors on an SWF text field, and
 * builds such markup for amounts and names. SetHtmlText strips each matched tag pair and records
 * the inclusive range and RGB value of the enclosed text in a shared static table. It then assigns
 * the plain text and applies each range with addCharColor. The helpers wrap their argument through
 * FormatHtmlColor, so Gold(1200) gives <font color=#f69600>1200</font>, which SetHtmlText can
 * parse back.
 */
namespace BraleZo.ReversiD.Utils
{
    using BraleZo.ReversiD.Common;
    using pumpkin.swf;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using UnityEngine;

    public class HtmlUtils
    {
        /// <summary>
        /// The color may be quoted or bare. The enclosed text is matched lazily up to the nearest
        /// closing tag, so a nested tag pair ends at the inner &lt;/font&gt;.
        /// </summary>
        private static readonly string FONT_TAG_PATTERN = @"(?<key_begin_tag><font\s+[^>]*color\s*=\s*(?:(?<ignore_quot>[""'])(?<key_color>.*?)\k<ignore_quot>|(?<key_color>[^\s>]+))[^>]*>)(?<key_text>(.|\n)*?)(?<key_end_tag></font>)";
        private static List<Dictionary<string, int>> mTempColorTable = new List<Dictionary<string, int>>();

        public static void SetHtmlText(UnityTTFBitmapTextField target_txt, string value)
        {
            mTempColorTable.Clear();

            string text = value;

            try
            {
                MatchCollection ms = Regex.Matches(text, FONT_TAG_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline);

                // Counts the characters removed so far, so that match indexes taken from the
                // original string can be shifted into the edited one. For ab<font
                // color=#ff0000>cd</font>e, the 20-character opening tag at 2 is removed and the
                // closing tag moves from 24 to 4. The text cd starts at 22 - 20 = 2, giving abcde
                // with range 2..3.
                int pos = 0;

                foreach (Match m in ms)
                {
                    int begin_tag_length = m.Groups["key_begin_tag"].Length;
                    int begin_tag_offset_begin = m.Groups["key_begin_tag"].Index - pos;
                    int end_tag_length = m.Groups["key_end_tag"].Length;
                    int end_tag_offset_begin = m.Groups["key_end_tag"].Index - pos;

                    text = text.Remove(begin_tag_offset_begin, begin_tag_length);
                    end_tag_offset_begin -= begin_tag_length;
                    pos += begin_tag_length;

                    int text_offset_begin = m.Groups["key_text"].Index - pos;
                    int text_length = m.Groups["key_text"].Length;

                    text = text.Remove(end_tag_offset_begin, end_tag_length);
                    pos += end_tag_length;

                    // Drops the first character, which is expected to be #; a value that isn't
                    // hexadecimal throws FormatException.
                    string rgb = m.Groups["key_color"].Value.Substring(1);

                    Dictionary<string, int> info = new Dictionary<string, int>();

                    info["begin_index"] = text_offset_begin;
                    info["end_index"] = (text_offset_begin + text_length) - 1;
                    info["color"] = int.Parse(rgb, NumberStyles.HexNumber);

                    mTempColorTable.Add(info);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // On any failure the original markup is shown unchanged.
                text = value;
            }

            target_txt.text = text;
            mTempColorTable.ForEach(delegate (Dictionary<string, int> info)
            {
                target_txt.addCharColor(info["begin_index"], info["end_index"], ColorUtils.HexToColor(info["color"]));
            });

            // Cleared again so that no range outlives the call.
            mTempColorTable.Clear();
        }

        public static string Gold(long gold)
        {
            return FormatHtmlColor(gold.ToString(), "f69600");
        }

        public static string BattleCoin(long coin)
        {
            return FormatHtmlColor(coin.ToString(), "ff4c2f");
        }

        public static string ReverseCoin(long coin)
        {
            return FormatHtmlColor(coin.ToString(), "00b086");
        }

        public static string CardName(string text)
        {
            return FormatHtmlColor(text, "e4007f");
        }

        public static string EvoItemName(string text)
        {
            return FormatHtmlColor(text, "e4007f");
        }

        public static string EventName(string text)
        {
            return FormatHtmlColor(text, "e4007f");
        }

        /// <summary>
        /// HTMLの色変え
        /// </summary>
        /// <param name="text">変更するテキスト</param>
        /// <param name="color">直前に#を入れない6桁の16進数を文字列で記述</param>
        /// <returns>format html text</returns>
        public static string FormatHtmlColor(string text, string color)
        {
            if (text == null || color == null)
            {
                return string.Empty;
            }
            return string.Format("<font color=#{0}>{1}</font>", color, text);
        }
    }
}
