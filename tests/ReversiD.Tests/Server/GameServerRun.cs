using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BraleZo.ReversiD.Common;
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

        public GameServerRun(string replies)
        {
            Environment.SetEnvironmentVariable("REVERSID_AES_KEY", AesKey);
            mData = Path.Combine(Path.GetTempPath(), "reversid-server-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(mData, "persistent"));
            FrameLoop.Reset();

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

        // Runs frames until done holds, for at most the given seconds of real time.
        public bool RunUntil(Func<bool> done, double seconds = 20)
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
            Server.Dispose();
            FrameLoop.Reset();
            try { Directory.Delete(mData, true); } catch (IOException) { }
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
                File.Copy(file, target);
            }
        }
    }
}
