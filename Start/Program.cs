// The start. Unity is the host that loads this game and it can't be had here, so this program does
// the host's part: it loads the first scene (its GameObject with BraleZo.ReversiD.ApplicationMain, see
// Scenes.cs) and runs the UnityEngine stand-in's frame loop until the game quits or the number of
// frames given on the command line has run. The game's log goes to the console. It runs the game as Unity's
// editor does: the platform (the UnityEngine stand-in's UNITY_PLATFORM) is OSXEditor unless set, one that the
// ad SDK knows; and as a host, each frame takes its 1/60 s of real time, so the loads on other threads get the
// frames' time they get in Unity.
//
//     dotnet run --project Start -- [frames]
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
	public static class Program
	{
		public static int Main (string[] args) {
			int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PLATFORM"))) {
				Environment.SetEnvironmentVariable("UNITY_PLATFORM", "OSXEditor");
			}

			FrameLoop.Paced = true;
			Scenes.Register();
			SceneManager.LoadScene(Scenes.FIRST);

			int run = FrameLoop.Run(frames);
			Console.WriteLine("[Start] " + run + " frames" + (FrameLoop.QuitRequested ? ", the game quit" : ""));
			return 0;
		}
	}
}
