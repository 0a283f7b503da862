/*
 * Keeps one process-wide pool of bitmap-font clips, grouped by an integer built from two number
 * styles and a key. CheckOut pops a pooled clip for that index, or creates one named after the
 * lowercased base style. It records which index the clip belongs to and resets its scale, alpha
 * and visibility. CheckIn uses that record to push the clip back onto its stack and ignores clips
 * it never handed out. ClearAll forgets both pooled and checked-out clips.
 */
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using System;

namespace BraleZo.ReversiD.Views
{
    public class BitmapFontMCPool
    {
        public int CalcIndex(NumberStyle index, NumberStyle index2, string key)
        {
            // E.g. styles 2 and 3 with a null key give (2 << 20) + (3 << 10) = 2097152 + 3072 =
            // 2100224; a non-empty key adds its hash code.
            return (((int)index) << 20) + (((int)index2) << 10) + (string.IsNullOrEmpty(key) ? 0 : key.GetHashCode());
        }

        public void ClearAll()
        {
            pool.Clear();
            record.Clear();
        }

        internal MovieClip CheckOut(NumberStyle baseStyle, NumberStyle style, string key, string[] pathAndSwfName)
        {
            int index = CalcIndex(baseStyle, style, key);
            if (!pool.ContainsKey(index))
            {
                pool[index] = new Stack<MovieClip>();
            }
            Stack<MovieClip> s = pool[index];
            MovieClip mc = null;
            if (s.Count == 0)
            {
                mc = LinkageSWF.CreateMovieClip(pathAndSwfName, baseStyle.ToString().ToLower());
            }
            else
            {
                mc = s.Pop();
            }
            // Dictionary.Add throws if this clip is already recorded as checked out.
            record.Add(mc, index);
            // customize initial prop values
            mc.scaleY = mc.scaleX = 1;
            mc.alpha = 1;
            mc.visible = true;
            return mc;
        }

        public static BitmapFontMCPool Instance { get; private set; }
        static BitmapFontMCPool()
        {
            Instance = new BitmapFontMCPool();
        }

        private readonly Dictionary<int, Stack<MovieClip>> pool = new Dictionary<int, Stack<MovieClip>>();
        private readonly Dictionary<MovieClip, int> record = new Dictionary<MovieClip, int>();

        private BitmapFontMCPool()
        {

        }

        internal void CheckIn(MovieClip mc)
        {
            if (mc == null)
            {
                return;
            }
            if (!record.ContainsKey(mc))
            {
                return;
            }
            int index = record[mc];
            // Removing the record first means a second CheckIn of the same clip returns early
            // instead of pushing it twice.
            record.Remove(mc);
            if (!pool.ContainsKey(index))
            {
                return;
            }
            Stack<MovieClip> s = pool[index];
            if (s == null)
            {
                return;
            }
            s.Push(mc);
        }
    }
}
