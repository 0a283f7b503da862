/*
 * Shows the looping cursor animation at a position, taken from a shared pool of four instances.
 * Create builds and fills the pool on first use, then after the given delay takes a cursor, places
 * it and starts its loop. Reset is the pool callback that stops the loop and removes the cursor
 * from the display list; DisposeAll hands every cursor back, and Destroy discards the pool so the
 * next Create rebuilds it.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class PieceCursor : DisplayObjectContainer
	{
		/// <summary>
		/// Number of cursor instances made up front when the pool is first built.
		/// </summary>
		private const int POOL_NUM = 4;

		/// <summary>
		/// Shared by every call; null until the first Create and again after Destroy.
		/// </summary>
		private static ObjectPool<PieceCursor> pool;
		/// <summary>
		/// Handle of the running loop coroutine, kept so Reset can stop it.
		/// </summary>
		private IEnumerator anim;

		private MovieClip _mc;

		private PieceCursor()
		{
			_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "cursor");
			addChild(_mc);
			// The cursor must not catch clicks meant for the board beneath it.
			_mc.mouseEnabled = _mc.mouseChildrenEnabled = false;
		}

		public static void Destroy()
		{
			if (pool != null) pool.Destroy();
			pool = null;
		}

		public static void Create(Vector2 loc, float delay, bool useOtherCam = false)
		{
			if (pool == null)
			{
				// Reset is given as two of the pool callbacks so a cursor is stopped and detached
				// on those transitions as well.
				pool = new ObjectPool<PieceCursor>(POOL_NUM, _Create,
				                                   (c) => { c.Reset(); }, null,
				                                   (c) => { c.Reset(); });

				while (pool.Count < POOL_NUM) pool.New();

				// New is called until Count reaches POOL_NUM and then everything is returned, so
				// all four cursors exist before the first one is shown.
				pool.ReturnAll();
			}

			UnityUtils.StartCoroutine(
				Routine2.Then(
					delay,
					Routine2.Func(
						() =>
						{
							// The pooled cursor is taken only when the delayed action runs, not
							// when Create is called.
							var selfLoc = loc;
							var selfUseOtherCam = useOtherCam;
							pool.New().Show(selfLoc, selfUseOtherCam);
						}
					)
				)
			);
		}

		private static PieceCursor _Create(int id)
		{
			var r = new PieceCursor();
			r.name = "PieceCursor" + id.ToString();
			return r;
		}

		public static void DisposeAll()
		{
			if (pool == null) return;
			
			pool.ReturnAll();
		}

		private void Show(Vector2 loc, bool useOtherCam)
		{
			x = loc.x;
			y = loc.y;
			
			// With useOtherCam the cursor is scaled by the fluid scale and added to the stage of
			// the "2D Camera Front" camera; when that object is absent it falls back to the
			// default display list.
			if (useOtherCam && GameObject.Find("2D Camera Front") != null)
			{
				var script = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();

				var scale = UniSWFUtils.fluidScale;
				scaleY = scale;
				scaleX = scale;
				script.stage.addChild(this);
			}
			else
			{
				this.AddToDisplayList(true);
			}

			anim = _mc.PlayLoop();
			UnityUtils.StartCoroutine(anim);
		}

		/// <summary>
		/// Stops the loop started by Show and detaches the cursor so a pooled instance never stays
		/// on screen.
		/// </summary>
		private void Reset()
		{
			UnityUtils.StopCoroutine(anim);
			anim = null;

			this.RemoveFromDisplayList();
		}
	}
}
