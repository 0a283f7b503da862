/*
 * Chooses a loading-indicator implementation for the running platform and shows or hides it. On
 * Android, Load returns an implementation that calls the static show, showBlack and hide methods
 * of a Java class through AndroidJavaClass. On every other platform it returns one that only
 * tracks the IsAnimating flag. In both, Appear and AppearBlack do nothing while IsAnimating is
 * already true, and Disappear clears the flag.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    class IndicaterLoader
    {
        /// <summary>
        /// プラットフォーム毎に適切なIIndicatorを返す
        /// </summary>
        /// <returns></returns>
        public static IIndicator Load()
        {
            // The Android implementation on Android, an empty one elsewhere.
            if (Application.platform == RuntimePlatform.Android)
            {
                return new AndroidNativeIndicator();
            }
            return new EmptyIndicator();
        }
    }

    class EmptyIndicator : IIndicator
    {
        public bool IsAnimating { get; set; }

        public void Appear()
        {
            if (IsAnimating == false)
            {
                IsAnimating = true;
            }
        }
        public void AppearBlack()
        {
            if (IsAnimating == false)
            {
                IsAnimating = true;
            }
        }

        public void Disappear()
        {
            IsAnimating = false;
        }
    }

    class AndroidNativeIndicator : IIndicator
    {
        public bool IsAnimating { get; set; }

        public void Appear()
        {
            if (IsAnimating == false)
            {
                IsAnimating = true;
                // A fresh AndroidJavaClass handle is created on each call, and none is kept
                // between calls.
                AndroidJavaClass activity = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator");
                activity.CallStatic("show");
            }
        }
        public void AppearBlack()
        {
            if (IsAnimating == false)
            {
                IsAnimating = true;
                AndroidJavaClass activity = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator");
                activity.CallStatic("showBlack");
            }
        }

        public void Disappear()
        {
            // Unlike Appear, this calls hide even when the flag was already false.
            IsAnimating = false;
            AndroidJavaClass activity = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator");
            activity.CallStatic("hide");
        }
    }
}
