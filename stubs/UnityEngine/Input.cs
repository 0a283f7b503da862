// Stands in for Unity's input (Input, Touch, TouchScreenKeyboard, LocationService): the engine and a
// device can't be had here. No key or button is down; there is no touch screen, so the touches are those
// that code or a test hands in with SetTouches (none at first); the mouse rests at (0, 0), or follows the
// first touch as Unity simulates the mouse with touches; the device's location is the setting
// UNITY_LOCATION="<latitude>,<longitude>" (the service, started, runs at once), and unset, location
// services are off; a keyboard opened on screen keeps its text.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode { None = 0, Escape = 27, Home = 278, Menu = 319 }

    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return sTouches.Length > 0 ? (Vector3)sTouches[0].position : Vector3.zero; }
        }

        private static Touch[] sTouches = new Touch[0];

        public static int touchCount
        {
            get { return sTouches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])sTouches.Clone(); }
        }

        // The touches of the frames to come, until set again (FrameLoop.Reset clears them).
        public static void SetTouches(params Touch[] touches)
        {
            sTouches = touches ?? new Touch[0];
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static IMECompositionMode imeCompositionMode { get; set; }

        public static LocationService location { get; } = new LocationService();

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= sTouches.Length)
            {
                throw new UnityException("Index out of bounds.");
            }
            return sTouches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public double timestamp { get; set; }
    }

    public class LocationService
    {
        private LocationInfo mData;

        // The device's location that UNITY_LOCATION gives, if it is set.
        private static bool TryGetSetting(out float latitude, out float longitude)
        {
            latitude = longitude = 0f;
            var parts = (Environment.GetEnvironmentVariable("UNITY_LOCATION") ?? "").Split(',');
            return parts.Length == 2
                && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
        }

        public bool isEnabledByUser
        {
            get { return TryGetSetting(out _, out _); }
        }

        public LocationServiceStatus status { get; private set; }

        public LocationInfo lastData
        {
            get { return status == LocationServiceStatus.Running ? mData : default(LocationInfo); }
        }

        // With no location set, starting fails at once; with one, the service runs and has it.
        public void Start()
        {
            float latitude, longitude;
            if (!TryGetSetting(out latitude, out longitude))
            {
                status = LocationServiceStatus.Failed;
                return;
            }
            mData = new LocationInfo { latitude = latitude, longitude = longitude, timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 };
            status = LocationServiceStatus.Running;
        }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters = 10f)
        {
            Start();
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5,
        NamePhonePad = 6, EmailAddress = 7
    }

    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text, TouchScreenKeyboardType type)
        {
            this.text = text;
            this.type = type;
            active = true;
        }

        public string text { get; set; }
        public TouchScreenKeyboardType type { get; private set; }
        public bool active { get; set; }
        public bool done { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            return new TouchScreenKeyboard(text, keyboardType);
        }
    }
}
