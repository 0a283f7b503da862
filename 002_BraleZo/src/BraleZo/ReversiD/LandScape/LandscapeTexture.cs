using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.LandScape
{
	public class LandscapeTexture
	{
		static readonly string URL = StaticData.Instance.AssetBundlePath + "areaMap";
		/// <summary>
		/// Used both as the URL query value and as the cache version, so changing it makes the
		/// bundles download again.
		/// </summary>
		static readonly int VERSION = 1;

		static Dictionary<string, LandscapeTexture> cache = new Dictionary<string, LandscapeTexture>();

		public static LandscapeTexture Create(string name, int idx, GameObject target)
		{
			// The key joins name and index, so "mid" with 3 becomes "mid3", which is also the
			// bundle and asset name; a cached hit ignores the target passed in.
			name = string.Format("{0}{1}",name, idx);

			if(cache.ContainsKey(name))
				return cache[name];

			var l = new LandscapeTexture(name, idx, target);
			cache[name] = l;
			return l;
		}

		public static void Dispose()
		{
			foreach(var kvp in cache)
				if(!(kvp.Value.status is Status_Caching))
					UnityUtils.StartCoroutine( kvp.Value.DisposeTexture(true) );

			cache = new Dictionary<string, LandscapeTexture>();
		}

		public static bool IsPreloading { get { return cache.Values.Any(ltex => ltex.status is Status_GettingBundleAndTex); } }

		public string Name { get; private set; }
		public int Index { get; private set; }
		internal AssetBundle bundle { get; private set; }

		internal bool FailedDownload { get; private set; }

		private GameObject Target;
		private Texture Tex;

		internal AbstractTextureStatus status;

		private WWW www;

		public LandscapeTexture(string name, int idx, GameObject target)
		{
			Index = idx;
			Target = target;
			Name = name;

			ChangeState(State.READY);
		}

		/// <summary>
		/// The new state is built before the old one is disposed; an unknown value throws.
		/// </summary>
		internal void ChangeState(State state)
		{
			var oldStatus = status;

			switch (state)
			{
				case State.CACHING:			status = new Status_Caching(this);			break;
				case State.READY:			status = new Status_Ready(this);			break;
				case State.GETTING_BUNDLE:	status = new Status_GettingBundleAndTex(this);	break;
				case State.HOLD_TEXTURE:	status = new Status_HoldTexture(this);		break;
				case State.TEXTURED:		status = new Status_Textured(this);			break;
				case State.FAILED_DOWNLOAD:	status = new Status_FailedDownload(this);	break;
				default: throw new Exception("unknown state!");
			}

			if (oldStatus != null)
				oldStatus.Dispose();
		}

		internal void DisposeWWW()
		{
			if (www == null)
				return;

			www.Dispose();
			www = null;
		}

		internal void DisposeBundle()
		{
			if (bundle == null)
				return;

			// Unload(true) also unloads objects loaded from the bundle, including the texture.
			bundle.Unload(true);
			bundle = null;
		}

		internal void DisposeTex()
		{
			Tex = null;
		}

		internal void DisposeTarget()
		{
			Target = null;
		}

		public bool HasBundleInsideStorage
		{
			get
			{
				return Caching.IsVersionCached(BundleURL, VERSION);
			}
		}

		public string BundleURL
		{
			get
			{
				// Gives URL/os/Name_os followed by the bundle extension.
				return string.Format("{0}/{1}/{2}_{3}{4}", URL, UnityUtils.OSTypeString, Name,UnityUtils.OSTypeString, AssetBundleLoader.EXTENTION);
			}
		}

		public IEnumerator Cache()
		{
			return status.Cache();
		}

		internal IEnumerator _Cache()
		{
			return Routine.Serial(
				_LoadAssetBundle()
			);
		}

		/// <summary>
		/// Polls once per frame until done; on error, the bundle stays null and FailedDownload is
		/// set, and the WWW is disposed in either case.
		/// </summary>
		IEnumerator _LoadAssetBundle()
		{
			//if already cached, skip
			if(bundle != null)
				yield break;

			//load from cache or network
			var url = BundleURL;
			www = WWW.LoadFromCacheOrDownload(url + "?v=" + VERSION, VERSION);
			while (www.isDone == false) yield return null;

			if(! string.IsNullOrEmpty(www.error) )
			{
				Debug.LogWarning(string.Format("{0}: {1}", www.error, url));
				FailedDownload = true;
			}
			else
			{
				bundle = www.assetBundle;
			}
			DisposeWWW();
		}

		public IEnumerator Preload()
		{
			return status.Preload();
		}

		internal IEnumerator _Preload()
		{
			return Routine.Serial(
				_LoadAssetBundle(),
				_SetTexture()
			);
		}

		IEnumerator _SetTexture()
		{
			// Without a bundle, Tex stays null and _ApplyTexture only logs a warning.
			if(bundle == null)
				yield break;

			Tex = bundle.Load(Name) as Texture;
		}

		internal IEnumerator ApplyTexture(GameObject target)
		{
			// The target is stored before the current state decides whether to apply anything.
			Target = target;
			return status.ApplyTexture(target);
		}

		internal void _ApplyTexture()
		{
			if(Tex == null)
			{
				Debug.LogWarning( string.Format("texture {0} not found in bundle!", Name ) );
				return;
			}

			Target.renderer.material.mainTexture = Tex;
		}

		public IEnumerator DisposeTexture(bool force)
		{
			return status.DisposeTexture(force);
		}

		internal IEnumerator _DisposeTexture(bool force)
		{
			// A non-forced release waits frame by frame until the landscape has no momentum and no
			// zoom in progress.
			if(! force)
			{
				while(! LandscapePresentation.allowDisposeTexture)
					yield return null;
			}

			DisposeWWW();
			DisposeBundle();
			DisposeTex();
			DisposeTarget();
		}
	}

	/// <summary>
	/// Base state whose operations return empty routines; Task holds the routine that CancelTask
	/// stops.
	/// </summary>
	class AbstractTextureStatus
	{
		protected LandscapeTexture Ownner;
		internal Routine Task;

		internal AbstractTextureStatus(LandscapeTexture ownner)
		{
			Ownner = ownner;
		}

		internal virtual Routine Cache()
		{
			return Routine.Empty();
		}

		internal virtual Routine Preload()
		{
			return Routine.Empty();
		}

		internal virtual Routine ApplyTexture(GameObject go)
		{
			return Routine.Empty();
		}

		internal virtual Routine DisposeTexture(bool force)
		{
			return Routine.Empty();
		}

		internal virtual void Dispose()
		{
		}

		protected void CancelTask()
		{
			if(Task != null)
				Task.Stop();

			Task = null;
		}
	}

	class Status_Caching : AbstractTextureStatus
	{
		internal Status_Caching(LandscapeTexture ownner) : base(ownner)
		{
			// Downloads the bundle into the cache, frees it once the landscape is idle, then moves
			// to FAILED_DOWNLOAD or READY depending on the result.
			Task = Routine.Serial(
				Ownner._Cache(),
				Ownner._DisposeTexture(false),
				Routine.Func(() =>
					{
						if(Ownner.FailedDownload)
							Ownner.ChangeState(State.FAILED_DOWNLOAD);
						else
							Ownner.ChangeState(State.READY);
					})
			);
		}

		/// <summary>
		/// Forbidden while caching; the static Dispose skips this state for that reason.
		/// </summary>
		internal override Routine DisposeTexture(bool force)
		{
			throw new Exception("can't dispose texture since state is CACHING!");
		}
	}
}
