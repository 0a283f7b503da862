/*
 * Static P/Invoke entry points resolved through "__Internal", which on iOS means symbols linked
 * into the app binary. Each takes no arguments and returns void.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    internal class iOSBridge
    {
        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern void Appear_();

        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern void AppearBlack_();

        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern void Disappear_();
    }
}
