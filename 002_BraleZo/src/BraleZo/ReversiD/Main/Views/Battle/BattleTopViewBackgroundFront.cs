/*
 * Animates a top and a bottom clip that open and close over the banner area, together with an eye
 * glow, a banner mask and steam particles. Closed positions are taken from where the clips sit at
 * construction, open positions are the origin, and small offsets give bounce frames after each
 * main move. OpenLip and CloseLip each run only from the opposite state, and LipSync chains them
 * into a close-then-reopen cycle. Only the top clip's tween chain reports completion; the bottom
 * chain runs alongside it without a callback.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopViewBackgroundFront : AppDisplayObjectContainer
	{

		private const float DEFAULT_ACTION_SPEED = 1.4f;

		/// <summary>
		/// Starts closed, so the first OpenLip call proceeds and a CloseLip made before it does
		/// nothing.
		/// </summary>
		private bool mIsLipOpened = false;

		private Vector2 mOpenLocation_Top;
		private Vector2 mCloseLocation_Top;
		private Vector2 mOpenLocation_Bottom;
		private Vector2 mCloseLocation_Bottom;
		private Vector2 mOpen1stBounceLocation_Top;
		private Vector2 mOpen1stBounceLocation_Bottom;
		private Vector2 mOpen2ndBounceLocation_Top;
		private Vector2 mOpen2ndBounceLocation_Bottom;
		private Vector2 mClose1stBounceLocation_Top;
		private Vector2 mCloseBounceLocation_Bottom;

		private MovieClip mTop_mc;
		private MovieClip mBottom_mc;
		private MovieClip mBannerMask_mc;
		private MovieClip mEyesGlow_mc;
		private GameObject mParticle_Sparks;
		
		public BattleTopViewBackgroundFront(MovieClip asset, Rect headerRect) : base(asset)
		{
			AddChildren();
			InitLocations();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
			RemoveParticles();
		}

		public void StartFirstOpenLip()
		{
			// The mask fades out as the lips open; LipSync fades it back in and out during each
			// close.
			FadeOut(mBannerMask_mc, 0.5f, 0, false, "easeInCubic");
			OpenLip(DEFAULT_ACTION_SPEED);
		}

		/// <summary>
		/// With the default time of 1.4, the eye glow fades in for 0.3s and then out, and the mask
		/// starts fading in 0.42s later. The lips close in 0.56s, then two 0.1s bounces and a 0.8s
		/// hold. closeCallback runs next, and the reopen takes another 0.96s before
		/// completeCallback.
		/// </summary>
		public void LipSync(float time = DEFAULT_ACTION_SPEED, Action closeCallback = null, Action completeCallback = null)
		{
			AudioManager.PlayAudioEvent("sfx_sys059_s");

			FadeIn(mEyesGlow_mc, 0.3f, 0, false, "linear").OnComplete(delegate{
				FadeOut(mEyesGlow_mc, 0.1f, 0, false, "linear");

				FadeInOutBannerMask(0.2f, 0.4f, time * 0.3f, 1.2f);

				// closeCallback runs while the lips are shut, just before the reopen starts.
				CloseLip(time, () => {
					if (closeCallback != null) closeCallback.Invoke();
					OpenLip(time, completeCallback);
				});
			});
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			mTop_mc = AsMovieClip(mAsset_mc, "top_mc");
			mBottom_mc = AsMovieClip(mAsset_mc, "bottom_mc");
			mBannerMask_mc = AsMovieClip(mAsset_mc, "bannerMask_mc");

			AddTopAssets();
			AddParticles();
		}

		private void AddTopAssets()
		{
			mEyesGlow_mc = AsMovieClip(mTop_mc, "eyesGlow_mc");
			mEyesGlow_mc.alpha = 0;
		}

		private void AddParticles()
		{
			// Turns 3D rendering on here and off in RemoveParticles, which ties it to this view's
			// lifetime.
			CameraHelper.Activate3Ds(true);
			mParticle_Sparks = ParticleFactory.CreateSparksParticle(11);
		}
		
		private void RemoveParticles()
		{
			CameraHelper.Activate3Ds(false);
			UnityEngine.Object.Destroy(mParticle_Sparks);
			mParticle_Sparks = null;
		}

		/// <summary>
		/// Must run after AddChildren, because it reads the clips' current positions as the closed
		/// pose. Closing bounces go 3 units up for the top and 1 unit down for the bottom. Opening
		/// bounces shrink from 3 units to 1.
		/// </summary>
		private void InitLocations()
		{
			mCloseLocation_Top = new Vector2(mTop_mc.x, mTop_mc.y);
			mCloseLocation_Bottom = new Vector2(mBottom_mc.x, mBottom_mc.y);
			mClose1stBounceLocation_Top = new Vector2(mTop_mc.x, mTop_mc.y - 3);
			mCloseBounceLocation_Bottom = new Vector2(mBottom_mc.x, mBottom_mc.y + 1);

			mOpenLocation_Top = new Vector2(0, 0);
			mOpenLocation_Bottom = new Vector2(0, 0);
			mOpen1stBounceLocation_Top = new Vector2(0, -3);
			mOpen1stBounceLocation_Bottom = new Vector2(0, 3);
			mOpen2ndBounceLocation_Top = new Vector2(0, -1);
			mOpen2ndBounceLocation_Bottom = new Vector2(0, 1);
		}

		/// <summary>
		/// The bounce transition is only a default; every call in this class passes its own.
		/// </summary>
		private TweenerObj StartMoveTo(MovieClip target_mc, Vector2 location, float time, string transition = "easeOutBounce")
		{
			return MoveTo(target_mc, location.x, location.y, time, 0, true, transition);
		}

		private void OpenLip(float time = DEFAULT_ACTION_SPEED, Action completeCallback = null)
		{
			if (mIsLipOpened) return;

			Lock(true);

			mIsLipOpened = true;

			// The main move takes 40% of time, then four 0.1s tweens bounce out and back twice, so
			// completeCallback fires 0.4s after the main move ends.
			StartMoveTo(mTop_mc, mOpenLocation_Top, time * 0.4f, "easeInCubic").OnComplete(delegate{
				// The steam effect is looked up by name each time the main move ends and is not
				// cached.
				GameObject steam = GameObject.Find("OpenLipSteam");
				var ps = steam.GetComponent<ParticleSystem>();
				ps.Play();
				StartMoveTo(mTop_mc, mOpen1stBounceLocation_Top, 0.1f, "linear").OnComplete(delegate{
					StartMoveTo(mTop_mc, mOpenLocation_Top, 0.1f, "linear").OnComplete(delegate{
						StartMoveTo(mTop_mc, mOpen2ndBounceLocation_Top, 0.1f, "linear").OnComplete(delegate{
							StartMoveTo(mTop_mc, mOpenLocation_Top, 0.1f, "linear").OnComplete(() => { if (completeCallback != null) completeCallback.Invoke(); });
						});
					});
				});
			});

			StartMoveTo(mBottom_mc, mOpenLocation_Bottom, time * 0.4f, "easeInCubic").OnComplete(delegate{
				StartMoveTo(mBottom_mc, mOpen1stBounceLocation_Bottom, 0.1f, "linear").OnComplete(delegate{
					StartMoveTo(mBottom_mc, mOpenLocation_Bottom, 0.1f, "linear").OnComplete(delegate{
						StartMoveTo(mBottom_mc, mOpen2ndBounceLocation_Bottom, 0.1f, "linear").OnComplete(delegate{
							StartMoveTo(mBottom_mc, mOpenLocation_Bottom, 0.1f, "linear").OnComplete(delegate{

							});
						});
					});
				});
			});

			AudioManager.PlayAudioEvent("sfx_sys057_s");
		}

		private void CloseLip(float time = DEFAULT_ACTION_SPEED, Action completeCallback = null)
		{
			if (!mIsLipOpened) return;
			
			Lock(false);

			mIsLipOpened = false;

			// The same 40% main move, then one bounce out and back, then a 0.8s tween that stays
			// on the closed position and only delays completeCallback.
			StartMoveTo(mTop_mc, mCloseLocation_Top, time * 0.4f, "easeInCubic").OnComplete(delegate{
				GameObject steam = GameObject.Find("LipSyncSteam");
				var ps = steam.GetComponent<ParticleSystem>();
				ps.Play();
				StartMoveTo(mTop_mc, mClose1stBounceLocation_Top, 0.1f, "linear").OnComplete(delegate{
					StartMoveTo(mTop_mc, mCloseLocation_Top, 0.1f, "linear").OnComplete(delegate{
						StartMoveTo(mTop_mc, mCloseLocation_Top, 0.8f, "linear").OnComplete(() => { if (completeCallback != null) completeCallback.Invoke(); });
					});
				});
			});

			StartMoveTo(mBottom_mc, mCloseLocation_Bottom, time * 0.4f, "easeInCubic").OnComplete(delegate{
				StartMoveTo(mBottom_mc, mCloseBounceLocation_Bottom, 0.1f, "linear").OnComplete(delegate{
					StartMoveTo(mBottom_mc, mCloseLocation_Bottom, 0.1f, "linear").OnComplete(delegate{

					});
				});
			});

			AudioManager.PlayAudioEvent("sfx_sys058_s");
		}

		private void FadeInOutBannerMask(float inTime, float outTime, float inDelay, float outDelay)
		{
			// The fade-out is chained to the fade-in's completion, so outDelay counts from the
			// moment the mask is fully shown.
			FadeIn(mBannerMask_mc, inTime, inDelay, false, "linear").OnComplete(delegate{
				FadeOut(mBannerMask_mc, outTime, outDelay, false, "linear");
			});
		}
	}
}
