/*
 * Base view offering frame-driven effects: alpha, scale or frame pulsing driven by the real-time
 * clock, frame looping and a repeating bounce. The alpha, scale and bounce listeners sit on this
 * view and are removed by Destroy or StopBlinkAlpha. The frame effects listen on the target clip,
 * so its owner must clear them.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class BlinkView : AppDisplayObjectContainer
	{
		public BlinkView()
		{ }

		public BlinkView(MovieClip asset)
			: base(asset)
		{ }

		public static float GetBlinkValue(float speed, float min = 0f, float distance = 1f)
		{
			// |cos(t·speed)| keeps the value between min and min+distance, repeating every π/speed
			// seconds, about 1.05 s at speed 3.
			return Mathf.Abs(Mathf.Cos(Time.realtimeSinceStartup * speed)) * distance + min;
		}

		public override void Destroy()
		{
			removeAllEventListeners(CEvent.ENTER_FRAME);

			base.Destroy();
		}

		public void BlinkAlpha(float speed = 3f, float min = 0f, float distance = 1f)
		{
			addEventListener(CEvent.ENTER_FRAME, delegate
			{
				alpha = GetBlinkValue(speed, min, distance);
			});
		}

		public void StopBlinkAlpha()
		{
			// Removes every ENTER_FRAME listener on this view, so it also stops BlinkScale and
			// BounceScale.
			removeAllEventListeners(CEvent.ENTER_FRAME);
			alpha = 1;
		}

		public void BlinkFrame(MovieClip target_mc)
		{
			int totalFrame = target_mc.totalFrames;
			if (totalFrame == 1)
			{
				return;
			}
			target_mc.addEventListener(CEvent.ENTER_FRAME, delegate (CEvent e)
			{
				// The frame swings between 0 and totalFrames over a period of about 3.14 s.
				float frame = GetBlinkValue(1f) * totalFrame;
				target_mc.gotoAndStop((int)Math.Round(frame));
			});
		}

		public void LoopFrame(MovieClip target_mc, int frameRate = 30)
		{
			int totalFrame = target_mc.totalFrames;
			if (totalFrame == 1)
			{
				return;
			}

			target_mc.addEventListener(CEvent.ENTER_FRAME, delegate (CEvent e)
			{
				// Wraps the clock into the clip's length, so a 60-frame clip at 30 fps loops every
				// 2 s.
				int frame = Mathf.RoundToInt(Time.realtimeSinceStartup * frameRate % totalFrame);
				target_mc.gotoAndStop(frame);
			});
		}
		
		public void BlinkScale(float speed = 3f, float min = 0.95f, float distance = 0.3f)
		{
			addEventListener(CEvent.ENTER_FRAME, delegate (CEvent e)
			{
				float scale = GetBlinkValue(speed, min, distance);
				Scale(this, scale);
			});
		}

		public void BounceScale(Action callback = null, float startTickSeconds = 0.7f, float tickSeconds = 3f, float from = 2f, float to = 1f, bool useFade = true)
		{
			bool started = false;
			float prev = Time.realtimeSinceStartup;
			
			addEventListener(CEvent.ENTER_FRAME, delegate (CEvent e)
			{
				// The first bounce waits startTickSeconds and later ones wait tickSeconds. Each
				// bounce scales to from, fades in over 0.2 s and bounces to to over 0.45 s,
				// calling callback every time.
				float tick = started ? tickSeconds : startTickSeconds;
				if (Time.realtimeSinceStartup - prev > tick)
				{
					started = true;
					Scale(this, from);
					FadeIn(this, 0.2f, 0);
					ScaleTo(this, to, 0.45f, 0, false, "easeOutBounce")
						.OnComplete(delegate
						{
							if (callback != null)
							{
								callback();
							}
						});
					prev = Time.realtimeSinceStartup;
				}
			});
		}
	}
}
