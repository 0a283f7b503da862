using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Stubs.AdServer;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Ixdalor
{
    // The ad SDK reads its server's address once, when it starts (Ixdalor.Core.SDK.Platform), whichever test
    // starts it: from the start of the test run, the setting points it at the ad server stand-in on this machine.
    internal static class AdServerSetting
    {
        internal static readonly int Port = FreePort();

        [ModuleInitializer]
        internal static void PointTheSdkAtTheStandIn()
        {
            Environment.SetEnvironmentVariable("IXDALOR_AD_SERVER", "http://127.0.0.1:" + Port + "/");
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }

    [CollectionDefinition("Ixdalor")]
    public class IxdalorCollection : ICollectionFixture<AdServerFixture>
    {
    }

    // The ad server stand-in (stubs/AdServer), run in this process on the data files in Data/Ixdalor.
    public sealed class AdServerFixture : IDisposable
    {
        public readonly AdServer Server;

        public AdServerFixture()
        {
            string data = Path.Combine(Path.GetTempPath(), "ixdalor-ad-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Server = new AdServer(data, AdServerSetting.Port);
            Reset();
            Server.Start();
        }

        // Puts back the data files made for the tests.
        public void Reset()
        {
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data", "Ixdalor")))
            {
                File.Copy(file, Path.Combine(Server.DataDir, Path.GetFileName(file)), true);
            }
        }

        // Makes the server answer from this data file.
        public void Answer(string file, string json)
        {
            File.WriteAllText(Path.Combine(Server.DataDir, file), json);
        }

        // The requests received after the first `mark` ones.
        public List<AdServer.Request> ReceivedSince(int mark)
        {
            return Server.Received.Skip(mark).ToList();
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Server.DataDir, true);
        }
    }

    internal static class Sdk
    {
        // Runs frames until the condition holds, for at most 10 s of real time: the server answers in real time.
        public static bool Pump(Func<bool> until)
        {
            var clock = Stopwatch.StartNew();
            while (!until())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(10))
                {
                    return false;
                }
                FrameLoop.Tick();
                Thread.Sleep(2);
            }
            return true;
        }

        // The ad SDK's view object (WebViewObj, AlertDialogObj) of the view class named, as native code finds it.
        public static T View<T>(string viewClass) where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Last(o => o.name.StartsWith(viewClass));
        }
    }

    // A test of the ad SDK, run as the game on a platform (the UnityEngine stand-in's UNITY_PLATFORM setting):
    // "IPhonePlayer", a device, where the SDK talks to its server; "OSXEditor", where it shows mock views.
    [Collection("Ixdalor")]
    public abstract class IxdalorTest : IDisposable
    {
        protected readonly AdServerFixture mAds;
        private readonly string mPlatformBefore = Environment.GetEnvironmentVariable("UNITY_PLATFORM");

        protected IxdalorTest(AdServerFixture ads, string platform = "IPhonePlayer")
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
            mAds = ads;
            mAds.Reset();
            FrameLoop.Reset();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", mPlatformBefore);
        }
    }
}
