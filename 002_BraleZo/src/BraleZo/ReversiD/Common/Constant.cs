/*
 * Holds small shared helpers. RandomSeed turns a battle number, a turn count, a skill flag and a
 * skill id into a repeatable integer seed, and ColorUtils unpacks packed hex colors into Unity
 * Color values. FontFace keeps font family names as static strings. The seed is computed once in
 * the RandomSeed constructor and is only read afterwards.
 */
using System;
using System.Linq;
using System.Text;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Common
{
    public class RandomSeed
    {
        private string _info;

        public RandomSeed(string battleNo, string skill_quid, bool isSkillPrimary, int turnCount)
        {
            // For battleNo "B1", turn 3, primary skill "S9" the key is "B1,3,True,S9". A null or
            // empty id leaves its slot empty, but the commas still keep each field in place. If an
            // exception is thrown, Seed stays 0 and _info stays null.
            try
            {
                StringBuilder sb = new StringBuilder();

                if (!string.IsNullOrEmpty(battleNo))
                {
                    sb.Append(battleNo);
                }

                sb.Append(",");
                sb.Append(turnCount.ToString());

                sb.Append(",");
                sb.Append(isSkillPrimary.ToString());

                sb.Append(",");
                if (!string.IsNullOrEmpty(skill_quid))
                {
                    sb.Append(skill_quid);
                }

                Seed = GenerateSeed(sb);
                _info = sb.ToString();
            }
            catch (Exception )
            {
                Seed = 0;
            }

        }

        public int Seed { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1}", _info, Seed);
        }

        /// <summary>
        /// For each character, takes the first Next(1000) of a System.Random seeded with that
        /// character's code and adds it to the total. Each character therefore adds 0 to 999, so
        /// the same key gives the same seed on the same runtime, and reordering characters gives
        /// the same sum.
        /// </summary>
        private int GenerateSeed(StringBuilder sb)
        {
            if (sb.Length == 0) return 0;

            var l = 0;
            for (int i = 0; i < sb.Length; i++)
            {
                var r = new System.Random((int)sb[i]);
                var n = r.Next(1000);
                l += n;
            }

            return l;
        }
    }

    public static class ColorUtils
    {
        public static Color HexToColor(ReversidColor color)
        {
            var hex = (int)color;
            // Convert RRGGBB
            int hexR = hex >> 16;
            // Reads 0xRRGGBB: 0xFF8000 gives red 255, green 128 and blue 0, which becomes Color(1,
            // about 0.5, 0) with alpha 1.
            int hexG = (hex & 0xff00) >> 8;
            int hexB = hex & 0xff;
            return new Color(hexR / 255f, hexG / 255f, hexB / 255f);
        }

        public static Color HexToColor(int hex)
        {
            // Convert RRGGBB
            int hexR = hex >> 16;
            int hexG = (hex & 0xff00) >> 8;
            int hexB = hex & 0xff;
            return new Color(hexR / 255f, hexG / 255f, hexB / 255f);
        }

        public static Color HexToColor(uint hex)
        {
            // Convert RRGGBBAA
			uint hexR = hex >> 24;
            // Reads 0xRRGGBBAA, so alpha is the low byte: 0xFF000080 gives red 1 and alpha
            // 128/255, about 0.5.
            uint hexG = (hex & 0xff0000) >> 16;
            uint hexB = (hex & 0xff00) >> 8;
            uint hexA = hex & 0xff;
			return new Color(hexR / 255f, hexG / 255f, hexB / 255f, hexA / 255f);
        }
    }

    internal static class FontFace
    {
        internal static readonly string RODIN = "FOT-Rodin Pro";
        internal static readonly string MODEMIN = "FOT-ModeMinA Std";
        internal static readonly string MARVERICK = "Maverick";
        internal static readonly string MARVERICK_ITALIC = "Maverick Italic";
    }
}
