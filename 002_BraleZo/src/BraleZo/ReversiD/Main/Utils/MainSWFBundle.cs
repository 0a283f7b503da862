/*
 * Keeps a name-to-BundleInfo registry for SWF bundles, plus a separate registry for intro files,
 * and loads or unloads bundles by name. Each load turns names into one
 * AssetBundleUtils.InitializaSWF task per file and runs the tasks through Routine2.Parallel inside
 * Routine.Serial. The callback overloads start that routine as a coroutine and then call complete,
 * which may be null. Names must be registered first, as LinkageSWF does in its static constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Utils
{
	public static class MainSWFBundle
	{
		private static readonly Dictionary<string, BundleInfo> mBundles = new Dictionary<string, BundleInfo>();
		private static readonly Dictionary<string, BundleInfo> mBundles_intro = new Dictionary<string, BundleInfo>();

		public static void Register(bool asPrimary, params string[] swfs)
		{
			swfs.ToList().ForEach(swf =>
			{
				// A duplicate throws, but names earlier in the same call stay registered. The
				// check covers one registry only, so the same name may appear in both.
				if (mBundles.ContainsKey(swf))
					throw new Exception("Already swf register.");

				var info = new BundleInfo(asPrimary, swf);
				mBundles.Add(swf, info);
			});
		}

		public static void RegisterIntroAssets(params string[] swfs)
		{
			swfs.ToList().ForEach(swf =>
			{
				if (mBundles_intro.ContainsKey(swf))
					throw new Exception("Already swf register.");

				var info = new BundleInfo(false, swf);
				mBundles_intro.Add(swf, info);
			});
		}

		public static void LoadAll(Action complete)
		{
			var swfs = new List<string>();
			mBundles.ToList().ForEach(pair => 
				{
					swfs.Add(pair.Value.SwfName);
				});

			Load(complete, swfs.ToArray());
		}

		public static void LoadPrimary(Action complete)
		{
			var swfs = new List<string>();
			mBundles.ToList().ForEach(pair => 
				{
					if (pair.Value.AsPrimary)
						swfs.Add(pair.Value.SwfName);
				});

			Load(complete, swfs.ToArray());
		}

		public static void LoadIntro(Action complete)
		{
			Load(complete, mBundles_intro.Select(pair => pair.Value.SwfName).ToArray());
		}

		public static void Load(Action complete, params string[] swfs)
		{
			var routine = Routine.Serial(Load(Tasks(swfs)), Routine.Func(() =>
			{
				if (complete != null) complete();
			}));
			UnityUtils.StartCoroutine(routine);
		}

		/// <summary>
		/// Returns the routine without starting it, so the caller must run it, for example by
		/// yielding it from a coroutine.
		/// </summary>
		public static IEnumerator Load(params string[] swfs)
		{
			var routine = Routine.Serial(Load(Tasks(swfs)));
			return routine;
		}

		public static void Unload(params string[] swfs)
		{
			if (swfs.Length == 0) return;

			var bundles = new List<string>();
			swfs.ToList().ForEach(swf =>
			{
				if (swf == null) return;

				// Only the main registry is consulted, so an intro-only or unknown name throws
				// KeyNotFoundException.
				var info = mBundles[swf];
                bundles.Add(info.BundleName);
            });

            AssetBundleUtils.DisposeSwfBundle(bundles.ToArray());
		}

		private static IEnumerator Load(IEnumerator[] tasks)
		{
			return Routine2.Parallel(tasks);
		}

		private static IEnumerator[] Tasks(params string[] swfs)
		{
			var tasks = new List<IEnumerator>();

			swfs.ToList().ForEach(swf =>
			{
				if (swf == null) return;

				// The main registry wins when a name is in both. A null entry is skipped, and a
				// name in neither registry throws KeyNotFoundException.
				var info = mBundles.ContainsKey(swf) ? mBundles[swf] : mBundles_intro[swf];
				tasks.Add(AssetBundleUtils.InitializaSWF(info.BundleName));
			});

			return tasks.ToArray();
		}
	}
}
