using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using Stubs;
using UnityEngine;

namespace ReversiD.Tests.Server
{
    // One run of the game against the game server stand-in, started in-process: a fresh engine, a copy of
    // a folder of reply files (Data/Server/<name>), and the settings that point the game at the stand-in.
    public sealed class GameServerRun : IDisposable
    {
        // The key that the game and the stand-in share (REVERSID_AES_KEY); made up for the tests.
        public const string AesKey = "stand-in-key-16b";

        public readonly GameServerStandIn Server;
        public readonly string Replies;
        private readonly string mData;

        // The run going on; a run that a failing helper left undisposed is ended when the next one starts.
        private static GameServerRun sCurrent;

        // The device's data folder (persistent data path) that the runs keep while it is set, as a new start
        // of the game on the same device finds it; while null, each run has its own, gone when it ends.
        public static string Device;

        public GameServerRun(string replies)
        {
            sCurrent?.Dispose();
            sCurrent = this;
            Environment.SetEnvironmentVariable("REVERSID_AES_KEY", AesKey);
            mData = Path.Combine(Path.GetTempPath(), "reversid-server-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Device ?? Path.Combine(mData, "persistent"));
            // The game keeps the folder it first took: this run's, not an earlier one's (nor the machine's, where
            // another process's battle leaves its snapshots).
            typeof(BraleZo.ReversiD.ApplicationMain).GetField("m_PersistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // So does the asset bundle cache, which is set up once a process (its hashers made) in that folder.
            typeof(AssetBundleCacheManager).GetField("cachePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Array.Clear((Array)typeof(AssetBundleCacheManager).GetField("md5", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            FrameLoop.Reset();
            // The reset ended an earlier run's downloads in flight (their requests are never done): a new process has
            // no asset operation running and no bundle or material downloading, which a later load would wait for.
            foreach (var inFlight in new[] { typeof(AssetOperationManager).GetField("m_InProgressOperations", BindingFlags.NonPublic | BindingFlags.Static),
                typeof(AssetBundleManager).GetField("m_DownloadingBundles", BindingFlags.NonPublic | BindingFlags.Static),
                typeof(MaterialManager).GetField("m_DownloadingMaterials", BindingFlags.NonPublic | BindingFlags.Static) })
            {
                ((IList)inFlight.GetValue(null)).Clear();
            }
            // AppAPI's events, the alerts' and the web pages' as a new process has them, with only the empty handler
            // that their static constructors give each (the first of its list): the handlers of an earlier run's
            // ApplicationMain and views, on their destroyed objects, are let go. (Invoking the static constructor
            // again does not run it.)
            foreach (var field in typeof(AppAPI).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Concat(typeof(BraleZo.ReversiD.Alerts.AbstractAlert).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                .Concat(typeof(BraleZo.ReversiD.Main.Controllers.WebViewController).GetFields(BindingFlags.NonPublic | BindingFlags.Static)))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType) && field.GetValue(null) is Delegate handlers)
                {
                    field.SetValue(null, handlers.GetInvocationList()[0]);
                }
            }
            // So are the singletons that an earlier run's views subscribed to (UserManager, which subscribes to
            // AppAPI's events when it is made, and APIClock): the next use makes them anew.
            typeof(BraleZo.ReversiD.Main.Models.UserManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(APIClock).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // A new process has checked no battle status yet (BattleTransition checks it once a process), asked
            // to resume no battle (ConfirmRecoveryBattle asks once a process), is in no game mode and has left no
            // battle for a screen to go back to.
            typeof(BraleZo.ReversiD.Bridge.BattleTransition).GetProperty("Instance").SetValue(null, new BraleZo.ReversiD.Bridge.BattleTransition());
            typeof(BraleZo.ReversiD.Main.Helpers.BattleStatusHelper).GetProperty("Status").SetValue(null, BraleZo.ReversiD.Bridge.TransitionStatus.UNKNOWN);
            foreach (var field in typeof(BraleZo.ReversiD.Battles.Models.ConfirmRecoveryBattle).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
            }
            ApplicationSettings.GameMode = GameMode.UNKNOWN;
            BraleZo.ReversiD.Main.Helpers.BattleNavigationHelper.ResetBattleJustBefore();
            // A new process shows no alert: an earlier run's (the start's security check alert) is let go.
            BraleZo.ReversiD.Alerts.Alert.ClearAll();
            // The engine's reset ended every coroutine, so the game's static handles on running routines (a check
            // in flight, which makes later checks wait for it) are let go as a new process has none.
            foreach (var type in typeof(AppAPI).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsLiteral && (typeof(IEnumerator).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(Coroutine)))
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            // The card cache has no user yet, so the login's user sets its file under this run's data folder.
            typeof(BraleZo.ReversiD.Caches.APICardCache).GetField("mUserId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0UL);
            // The PvP connections try the match server's first port again (an earlier run's error switched them to the other).
            typeof(BraleZo.ReversiD.Services.PvPConnection).GetField("tryReservedPort", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // No image store has quit (the engine's reset destroyed an earlier run's store, which marked it so).
            typeof(BraleZo.ReversiD.Services.ImageStore).GetField("mIsQuit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

            Replies = Path.Combine(mData, "replies");
            Copy(Path.Combine(AppContext.BaseDirectory, "Data", "Server", replies), Replies);
            Server = new GameServerStandIn(Replies);
            Server.Start();
            Environment.SetEnvironmentVariable("UNITY_TRUSTED_CERTIFICATE", Server.CertificateThumbprint);

            ApplicationSettings.AppMode = AppMode.DEVELOPMENT;
            ApplicationSettings.GameServer = Server.Url;
            ApplicationSettings.LocalAssetServer = Server.Url + "/";
            ApplicationSettings.UpdateAPIModeInstance();
        }

        // A session model as the server hands it out.
        public static BraleZo.ReversiD.Models.ImmutableSessionModel Session(string session)
        {
            return new BraleZo.ReversiD.Models.ImmutableSessionModel(JSON.Parse("{\"session\":\"" + session + "\",\"user_id\":\"1\"}"));
        }

        // The data the game sent in the request at index (the envelope's "data").
        public JSONNode SentData(int index)
        {
            return JSON.Parse(Server.Requests[index].Data)["data"];
        }

        // The stand-in as the asset server too (ApplicationSettings.AssetServerType LOCAL, until the run ends;
        // set before the static data is read, which takes the asset server from it), serving (under Android/)
        // a blank bundle file for each SWF that LinkageSWF names and for the other bundles given (the game's own
        // file of a bundle, where the game ships one, AssetBundles/Android/<bundle>), and the audio settings that
        // the start reads: their hash, the DeAL settings (zipped JSON) and the audiosettings bundle.
        public void ServeAssets(params string[] bundles)
        {
            ApplicationSettings.AssetServerType = AssetServerType.LOCAL;
            var swfs = typeof(LinkageSWF).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string[])).Select(f => (string[])f.GetValue(null))
                .Select(pair => ("swf/" + pair[0] + "/" + pair[1]).ToLower());
            foreach (var bundle in swfs.Concat(bundles).Concat(new[] { "audiosettings", "audiosettinghash" }))
            {
                var shipped = Path.Combine(AppContext.BaseDirectory, "AssetBundles", "Android", bundle);
                ServeFile(bundle, File.Exists(shipped) ? File.ReadAllBytes(shipped) : System.Text.Encoding.UTF8.GetBytes("blank asset bundle " + bundle));
            }
            var zipped = new MemoryStream();
            using (var zip = new System.IO.Compression.GZipStream(zipped, System.IO.Compression.CompressionMode.Compress))
            {
                zip.Write(System.Text.Encoding.UTF8.GetBytes("{}"));
            }
            ServeFile("dealsettings.json", zipped.ToArray());
        }

        private void ServeFile(string name, byte[] bytes)
        {
            var file = Path.Combine(Replies, "Android", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (!File.Exists(file))
            {
                File.WriteAllBytes(file, bytes);
            }
        }

        // Runs a coroutine of the game on the engine's frames until it ends.
        public void RunRoutine(IEnumerator routine)
        {
            bool done = false;
            UnityUtils.StartCoroutine(BraleZo.ReversiD.Utils.Routine2.Serial(routine, BraleZo.ReversiD.Utils.Routine2.Func(() => done = true)));
            if (!RunUntil(() => done))
            {
                throw new TimeoutException("the game's coroutine did not end");
            }
        }

        // Runs frames until done holds, for at most the given seconds of real time (room for a slow machine).
        public bool RunUntil(Func<bool> done, double seconds = 120)
        {
            return RunFramesUntil(done, seconds);
        }

        // The same for a test of the engine alone, with no run: frames until done holds, by the machine's clock.
        public static bool RunFramesUntil(Func<bool> done, double seconds = 120)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                FrameLoop.Tick();
                Thread.Sleep(1);
            }
            return true;
        }

        public void Dispose()
        {
            if (sCurrent != this)
            {
                return;
            }
            sCurrent = null;
            ApplicationSettings.AssetServerType = AssetServerType.MAIN;
            Server?.Dispose();
            FrameLoop.Reset();
            try { Directory.Delete(mData, true); } catch (IOException) { }
        }

        // Lays the replies of a folder over the run's (a file of the same name is replaced).
        public void Lay(string folder)
        {
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(folder);
            }
            Copy(folder, Replies);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            if (!Directory.Exists(from))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
