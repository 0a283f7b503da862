/*
 * Logs a whole list as a single Unity console entry at a chosen severity.
 */
namespace BraleZo.ReversiD.Utils
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// DebugUtils
    /// </summary>
    public class DebugUtils
    {
        public DebugUtils()
        {
        }

        /// <summary>
        /// Dumps the list.
        /// </summary>
        /// <param name="list">List.</param>
        /// <param name="label">List name.</param>
        /// <param name="logLevel">log level.</param>
        public static void DumpList<T>(List<T> list, string label = "", LogLevel logLevel = LogLevel.WARNING)
        {
            // The header line holds the label. Each element then follows as its position and its
            // text separated by a tab, with null shown as the word null. A null list throws
            // NullReferenceException.
            int index = 0;
            string log = String.Format("/// {0} ///\n", label);
            list.ForEach((T el) =>
            {
                log += (el != null) ? String.Format("{0}\t{1}\n", index, el.ToString()) : String.Format("{0}\tnull\n", index);
                index++;
            });

            // A LogLevel other than LOG, WARNING or ERROR matches no case, so nothing is logged.
            switch (logLevel)
            {
                case LogLevel.LOG:
                    Debug.Log(log);
                    break;
                case LogLevel.WARNING:
                    Debug.LogWarning(log);
                    break;
                case LogLevel.ERROR:
                    Debug.LogError(log);
                    break;
            }
        }
    }
}
