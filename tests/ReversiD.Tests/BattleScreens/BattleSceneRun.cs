using System;
using System.Collections.Generic;
using System.IO;
using BraleZo.ReversiD.Main.Models;
using ReversiD.Tests.Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ReversiD.Tests.BattleScreens
{
    // One run of the battle scene: the game server stand-in answering from Data/BattleScreens/<replies>,
    // the scenes registered as the start registers them, a player signed in, and the game's log kept.
    public sealed class BattleSceneRun : IDisposable
    {
        public readonly GameServerRun Run;
        public readonly List<string> Log = new List<string>();

        public BattleSceneRun(string replies)
        {
            Run = new GameServerRun(Path.Combine("..", "BattleScreens", replies));
            Application.logMessageReceived += OnLog;
            Start.Scenes.Register();
            UserManager.Instance.InitWithSession(GameServerRun.Session("s-battle"));
        }

        public static string Data(string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "BattleScreens", name));
        }

        public void LoadBattleScene()
        {
            SceneManager.LoadScene("AssetManagers", LoadSceneMode.Additive);
            SceneManager.LoadScene(Start.BattleScene.NAME, LoadSceneMode.Additive);
        }

        public bool RunUntil(Func<bool> done, double seconds = 60)
        {
            return Run.RunUntil(done, seconds);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            Log.Add(type + ": " + condition + (type == LogType.Exception || type == LogType.Error ? "\n" + stackTrace : ""));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Run.Dispose();
        }
    }
}
