// Stands in for Unity (UnityEngine.Screen): the engine can't be had here. There is no screen: the
// size is a setting (UNITY_SCREEN_WIDTH, UNITY_SCREEN_HEIGHT; default 1136 x 640) that code may change.
using System;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4,
        AutoRotation = 5, Landscape = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        private static int sWidth = Size("UNITY_SCREEN_WIDTH", 1136);
        private static int sHeight = Size("UNITY_SCREEN_HEIGHT", 640);

        private static int Size(string variable, int fallback)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(variable), out var v) && v > 0 ? v : fallback;
        }

        public static int width
        {
            get { return sWidth; }
        }

        public static int height
        {
            get { return sHeight; }
        }

        public static float dpi { get; set; } = 326f;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static bool fullScreen { get; set; } = true;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;


        /// <summary>
        /// Width and height change at once here, while Unity applies a resolution switch only when
        /// the current frame is finished. The refresh rate argument is ignored in this stub.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            sWidth = width;
            sHeight = height;
            fullScreen = fullscreen;
        }
    }
}
