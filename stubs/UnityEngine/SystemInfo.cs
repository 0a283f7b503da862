// Stands in for Unity (SystemInfo, Profiler, Handheld, ThreadPriority, ISerializationCallbackReceiver,
// UnityEngine.Assertions): the engine and a device can't be had here. SystemInfo describes this machine;
// the Profiler's figures are the .NET runtime's.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        // No graphics device: every format is taken as supported.
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return true;
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "None"; }
        }

        public static int graphicsDeviceVendorID
        {
            get { return 0; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "Null"; }
        }
    }

    public static class Profiler
    {
        public static uint GetMonoUsedSize()
        {
            return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
        }

        public static uint GetMonoHeapSize()
        {
            return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes);
        }

        public static uint GetTotalAllocatedMemory()
        {
            return (uint)Math.Min(uint.MaxValue, Environment.WorkingSet);
        }

        public static uint GetTotalReservedMemory()
        {
            return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().TotalCommittedBytes);
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// The body is empty, so nothing happens, whereas Unity vibrates the device on handhelds.
        /// </summary>
        public static void Vibrate()
        {
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// The class is empty here, unlike Unity's Assert, which has methods such as IsTrue and
    /// AreEqual.
    /// </summary>
    public static class Assert
    {
    }
}
