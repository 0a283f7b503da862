/*
 * Keeps free lists of number movie clips keyed by style, through one instance made in the static
 * constructor. CheckOut hands out the first free clip of a style, or makes a new one from the
 * given SWF when none are free. It records which style each checked-out clip belongs to. CheckIn
 * accepts only recorded clips, removes their record and puts them back on their style's list.
 * ClearAll drops both maps, so clips checked out before it are ignored when they are checked in.
 */
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;


namespace BraleZo.ReversiD.Views
{
    /// <summary>
    /// ナンバー用MC専用プール
    /// </summary>
    public class NumberMCPool
    {
        public static NumberMCPool Instance { get; private set; }

        private readonly Dictionary<int, List<MovieClip>> pool = new Dictionary<int, List<MovieClip>>();
        private readonly Dictionary<MovieClip, int> record = new Dictionary<MovieClip, int>();
        
        
        static NumberMCPool()
        {
            Instance = new NumberMCPool();
        }
        private NumberMCPool()
        {
            
        }

        /// <summary>
        /// プール内のMCを全て削除し、チェックアウトした全てのMCへの参照を解除します。
        /// </summary>
        public void ClearAll()
        {
            pool.Clear();
            record.Clear();
        }
        
        /// <summary>
        /// The key is the style alone, so pathAndSwfName matters only when a new clip has to be
        /// created.
        /// </summary>
        internal MovieClip CheckOut(NumberStyle style, string[] pathAndSwfName)
        {
            int styleId = (int) style;

            if (!pool.ContainsKey(styleId))
            {
                pool[styleId] = new List<MovieClip>();
            }
            
            List<MovieClip> list = pool[styleId];
            
            MovieClip mc = null;
            if (list.Count == 0)
            {
                mc = LinkageSWF.CreateMovieClip(pathAndSwfName, style.ToString().ToLower());
            }
            else
            {
                mc = list[0];
                list.Remove(mc);
            }

            // A clip is in record exactly while it is checked out; checking out the same clip
            // twice without a CheckIn would make Add throw.
            record.Add(mc, styleId);
            
            // Resets state a previous user may have changed before handing the clip out again.
            mc.scaleY = mc.scaleX = 1f;
            mc.alpha = 1f;
            mc.visible = true;
            return mc;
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
            
            int styleId = record[mc];
            record.Remove(mc);

            // After ClearAll no list exists for the style, but record is cleared too, so the check
            // above already returns.
            if (!pool.ContainsKey(styleId))
            {
                return;
            }

            List<MovieClip> list = pool[styleId];
            
            if(list == null)
            {
                return;
            }
            
            list.Add(mc);
        }
    }
}
