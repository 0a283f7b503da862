/*
 * Drives landscape textures through a state machine. Each AbstractTextureStatus subclass decides
 * what Preload, ApplyTexture and DisposeTexture mean in its state. The usual path runs from ready,
 * to fetching the bundle, to holding the texture, to textured, and back to ready on dispose.
 * LandscapeTextureManager builds these routines for 1-based texture indices. Preload loads a
 * window around the visible indices and disposes every other index in parallel.
 */
using UnityEngine;

using System.Collections;
using System.Linq;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.LandScape
{
	#region State Pattern of Texture

	class Status_Ready : AbstractTextureStatus
	{
		internal Status_Ready(LandscapeTexture ownner) : base(ownner) {}
		internal override Routine Cache ()
		{
			Ownner.ChangeState(State.CACHING);
			// Returns the Task of whichever status ChangeState has just installed, not a task of
			// this object.
			return Ownner.status.Task;
		}
		internal override Routine Preload ()
		{
			Ownner.ChangeState(State.GETTING_BUNDLE);
			return Ownner.status.Task;
		}
		internal override Routine ApplyTexture (GameObject go)
		{
			// r starts empty and is filled only when the Func runs after the preload.
			// Ownner.ApplyTexture therefore dispatches to whatever state the preload ended in.
			// Preload() itself is called right away, so the state changes as soon as this routine
			// is built.
			Routine r = Routine.Serial();
			return Routine.Serial(Preload(), Routine.Func(()=>{r.Add(Ownner.ApplyTexture(go));}), r);
		}
	}

	class Status_GettingBundleAndTex : AbstractTextureStatus
	{
		internal Status_GettingBundleAndTex(LandscapeTexture ownner) : base(ownner) {
			// The task is built in the constructor, so entering this state defines the load. A
			// null bundle afterwards sends the texture back to READY instead of HOLD_TEXTURE.
			Task = Routine.Serial(
				Ownner._Preload(),
				Routine.Func(()=>{
					if( Ownner.bundle == null ){
						Ownner.ChangeState(State.READY);
					}else{
						Ownner.ChangeState(State.HOLD_TEXTURE);
					}
				})
			);
		}
		internal override Routine DisposeTexture(bool force)
		{
			if( Task != null ){
				Task.Stop();
				Ownner.DisposeWWW();
				Ownner.DisposeBundle();
			}
			// The switch to READY happens only when the caller runs the returned routine, not when
			// DisposeTexture returns.
			return Routine.Func(()=>{Ownner.ChangeState(State.READY);});
		}
		internal override Routine ApplyTexture (GameObject go)
		{
			// Applying while the load is still in flight waits for the load to finish, then goes
			// to the new state's handler.
			Routine r = Routine.Serial();
			return Routine.Serial(Task, Routine.Func(()=>{r.Add(Ownner.ApplyTexture(go));}), r);
		}
		internal override void Dispose()
		{
			if( Task != null )Task.Stop();
		}
	}

	class Status_HoldTexture : AbstractTextureStatus
	{
		internal Status_HoldTexture(LandscapeTexture ownner) : base(ownner) {}
		/// <summary>
		/// The texture is already held, so preloading only cancels the pending task and yields an
		/// empty routine.
		/// </summary>
		internal override Routine Preload()
		{
			CancelTask();
			return Routine.Empty();
		}
		internal override Routine ApplyTexture(GameObject go)
		{
			CancelTask();
			Task = Routine.Serial(
				Routine.Func(()=>{
					// Applies the held texture and moves to TEXTURED in one step, so later applies
					// take the re-apply path.
					Ownner._ApplyTexture();
					Ownner.ChangeState(State.TEXTURED);
				})
			);
			return Task;
		}
		internal override Routine DisposeTexture(bool force)
		{
			CancelTask();
			Task = Routine.Serial(
				Ownner._DisposeTexture(force),
				Routine.Func(()=>{Ownner.ChangeState(State.READY);})
			);
			return Task;
		}
		internal override void Dispose()
		{
			if( Task != null )Task.Stop();
		}
	}

	class Status_Textured : AbstractTextureStatus
	{
		internal Status_Textured(LandscapeTexture ownner) : base(ownner) {}
		internal override Routine Preload()
		{
			CancelTask();
			return Routine.Empty();
		}
		internal override Routine ApplyTexture(GameObject go)
		{
			CancelTask();
			// Re-applies without changing state.
			Task = Routine.Func(()=>{
				Ownner._ApplyTexture();
			});
			return Task;
		}
		internal override Routine DisposeTexture(bool force)
		{
			CancelTask();
			Task = Routine.Serial(
				Ownner._DisposeTexture(force),
				Routine.Func(()=>{Ownner.ChangeState(State.READY);})
			);
			return Task;
		}
		internal override void Dispose()
		{
			if( Task != null )Task.Stop();
		}
	}

	/// <summary>
	/// Overrides nothing, so every call falls through to AbstractTextureStatus.
	/// </summary>
	class Status_FailedDownload : AbstractTextureStatus
	{
		internal Status_FailedDownload(LandscapeTexture ownner) : base(ownner) {}
	}

	#endregion //State Pattern of Texture

	public class LandscapeTextureManager
	{
		/// <summary>
		/// Only the latest Preload's combined routine is kept here, and Dispose stops that one.
		/// </summary>
		static Routine preloadTask = null;

		public static void Dispose()
		{
			// LandscapeTexture.Dispose runs only if a preload has been started since the last
			// Dispose.
			if( preloadTask == null ) return;
			preloadTask.Stop();
			preloadTask = null;
			LandscapeTexture.Dispose();
		}

		public static IEnumerator SetTexFromAssetBundle(string texName, GameObject go, int texIdx, int max)
		{
			if( go == null ){
				return Routine.Empty();
			}
			if( texIdx >= max )return Routine.Empty();
			// texIdx is 0-based here and becomes 1-based for LandscapeTexture, matching the 1..max
			// range Preload uses.
			var tex = LandscapeTexture.Create(texName, texIdx+1, go);
			return tex.ApplyTexture(go);
		}

		public static void Preload(int headTexIdx, int tailTexIdx, int max, string texName, int range)
		{
			int from = headTexIdx - range;
			int to = tailTexIdx + range;
			int count = to - from + 1;
			// For example, head=3, tail=4, range=2 and max=10 give from=1, to=6, count=6, which
			// preloads 1 to 6. Indices of 0 or less and above max are filtered out.
			var preloadList = Enumerable.Range(from, count).Where(i=>0<i && i<=max).ToList();
			if( preloadList.Count == 0 )return;
			// Every index in 1..max that is outside the window is disposed, here 7 to 10. Preloads
			// and disposes run as two serial chains side by side.
			var disposeList = Enumerable.Range(1, max).Except(preloadList).ToList();

			preloadTask = Routine.Parallel(
				Routine.Serial( preloadList.Select(i=>{
					var tex = LandscapeTexture.Create(texName, i, null);
					return tex.Preload();
				}).ToArray()),
				Routine.Serial( disposeList.Select(i=>{
					var tex = LandscapeTexture.Create(texName, i, null);
					return tex.DisposeTexture(false);
				}).ToArray())
			);
			UnityUtils.StartCoroutine(preloadTask);
		}
	}
}
