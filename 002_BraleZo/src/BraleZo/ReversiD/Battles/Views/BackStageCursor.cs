/*
 * Pooled looping cursor animation placed at a stage point after a delay. The static pool is built
 * on the first Create with four instances and then returned in full. Each Create takes one
 * instance when its delay ends, positions it and starts its loop, either on the front overlay
 * camera's stage or on the overlay layer. The pool is given Reset, which stops the loop and
 * removes the cursor from the display list, for two of its callbacks. Destroy tears the pool down
 * so that the next Create rebuilds it.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
    public class BackStageCursor : DisplayObjectContainer
    {
        static ObjectPool<BackStageCursor> pool;

		IEnumerator anim;
		MovieClip _mc;

		BackStageCursor()
		{
            _mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "cursor");
			addChild(_mc);
			_mc.mouseEnabled = _mc.mouseChildrenEnabled = false;
		}

        public static void Destroy()
        {
            if (pool != null) pool.Destroy();
            pool = null;
        }

		//特定の場面でのみ3Dの座標を使いたいときは, ステージの座標系に直して使う必要がある
		//		useOtherCam - 　このカーソルエフェクトがほかのカメラで表示させたい時は 前提条件として targetLoc 引数の座標が、　そのカメラで見た時スワフ上でかぶるの階層番号を算出して合わせて表示してくれる)
		public static void Create(Vector2 loc, float delay, bool useOtherCam = false)
		{
			if (pool == null)
			{
                pool = new ObjectPool<BackStageCursor>(4, "bsCUrsor",
					_Create,
                    c => c.Reset(),
                    null,
                    c => c.Reset());

				// Pre-creates four cursors; ReturnAll then hands them back to the pool for later
				// New calls.
				while (pool.Count < 4)
				{
					pool.New();
				}
				pool.ReturnAll();
			}

			// loc and useOtherCam are captured now, but a cursor is taken from the pool only when
			// the delay ends.
			UnityUtils.StartCoroutine(Routine2.Then(delay,
				Routine2.Func(() =>
				{
					BackStageCursor c = pool.New();
					c.Show(loc, useOtherCam);
				})));
		}

		static BackStageCursor _Create(int id)
		{
			BackStageCursor  e = new BackStageCursor ();
			e.name = "PieceCursor" + id.ToString();
			return e;
		}

        //リセット時に残存したエフェクトの削除
        public static void DisposeAll()
        {
            if (pool == null) return;

            pool.ReturnAll();
        }

		void Show(Vector2 loc, bool useOtherCam)
		{
			x = loc.x;
			y = loc.y;

            // Falls back to the overlay layer when useOtherCam is false or no object named "2D
            // Camera Front" exists. On the other camera the cursor is scaled by fluidScale.
            if (useOtherCam && GameObject.Find("2D Camera Front") != null)
            {
                MovieClipOverlayCameraBehaviour overlayCamBehaviour = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
                float s = UniSWFUtils.fluidScale;
                scaleY = s;
                scaleX = s;
                overlayCamBehaviour.stage.addChild(this);
            }
            else
            {
                UniSWFUtils.AddToDisplayList(this, true, Layer.OVERLAY);
            }

            anim = UniSWFUtils.PlayLoop(_mc);
            UnityUtils.StartCoroutine(anim);
		}

		void Reset()
		{
			// Stopping anim and then clearing it lets Show start a fresh loop when the cursor is
			// reused.
			UnityUtils.StopCoroutine(anim);
			anim = null;
			UniSWFUtils.RemoveFromDisplayList(this);
		}
    }
}
