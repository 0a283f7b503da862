/*
 * Records elapsed-time checkpoints as tab-separated lines holding the label, the milliseconds
 * since start and the milliseconds since the previous mark, and keeps them for printing.
 */
namespace BraleZo.ReversiD.Utils
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CheckPerformanceUtil
    {
        private DateTime start;
        private DateTime prev;

        /// <summary>
        /// The messages.
        /// </summary>
        private List<string> messages;

        public CheckPerformanceUtil()
        {
            this.messages = new List<string>();
            this.start = this.prev = System.DateTime.Now;
        }

        /// <summary>
        /// For a mark taken 150 ms after start and 50 ms after the previous mark, the line is the
        /// label, 150 and 50, separated by tabs.
        /// </summary>
        public string Mark(string label)
        {
            var datenow = System.DateTime.Now;
            var totaldate = datenow.Subtract(this.start);

            double total = totaldate.TotalMilliseconds;
            double current = System.DateTime.Now.Subtract(this.prev).TotalMilliseconds;

            this.prev = System.DateTime.Now;

            string str = label + "\t" + total + "\t" + current;

            this.messages.Add(str);
            return str;
        }

        public void Clear()
        {
            // Resets only the total baseline; the previous-mark time and the stored lines stay.
            this.start = System.DateTime.Now;
        }

        /// <summary>
        /// Declared with new, so it hides object.ToString rather than overriding it, and calls
        /// through an object reference don't reach it.
        /// </summary>
        public new string ToString()
        {
            string str = string.Empty;
            for (int i = 0; i < this.messages.Count; i++)
            {
                str += messages[i] + "\n";
            }
            return str;
        }
    }

}
