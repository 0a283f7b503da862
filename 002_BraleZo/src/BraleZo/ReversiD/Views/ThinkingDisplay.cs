/*
 * Shows a thinking indicator on the overlay layer, with a speech clip ("serif") that blinks and a
 * periodic hop. Create builds it and stores the single static Instance. The Value setter picks one
 * of three frames and a blink speed, Show fades it in and starts the Blink and Jump coroutines
 * together, and Reset hides it and stops them.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class ThinkingDisplay : DisplayObjectContainer
	{
		public static ThinkingDisplay Instance { get; private set; }
		private readonly MovieClip _asset;
		private MovieClip serif;
		private readonly float initY;
		private Routine blink;
		private float blinkSpeed;

		public ThinkingDisplay(MovieClip asset)
		{
			_asset = asset;
			addChild(asset);
			initY = 190 * UniSWFUtils.fluidScale;
			x = Screen.width*0.89f;
			y = initY;
			Reset();
		}

		public static ThinkingDisplay Create()
		{
			Instance = new ThinkingDisplay( LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_PVP, "thinking" ) );
			UniSWFUtils.AddToDisplayList( Instance, true, Layer.OVERLAY );
			return Instance;
		}

		public void Reset()
		{
			visible = false;
			alpha = 0;
			_asset.gotoAndStop(1);
			SetSerif();
			StopBlink();
		}
		
		private void SetSerif() {
			// The serif is fetched again on each call because a frame change can swap the child
			// that carries this name.
			serif = _asset.getChildByName<MovieClip>("serif");
			serif.gotoAndStop ((int)Mathf.FloorToInt( UnityEngine.Random.value * serif.totalFrames));
		}

		public float Value{
				set{
				var c = _asset.currentFrame;
				// Values of 0.6 or more give frame 1, values from 0.4 up to 0.6 give frame 2, and
				// lower values give frame 3. For example, 0.5 gives frame 2 with a blink step of
				// 0.05.
				var r = value >= 0.4f ? value >= 0.6f ? 1 : 2 : 3;
				
				if(c != r) {
					_asset.gotoAndStop(r);
					SetSerif();
				}

				blinkSpeed = r == 3 ? 0.1f : r == 2 ? 0.05f : 0.03f;
				// A value of zero stops the blinking and leaves the serif fully opaque.
				if(value.IsEqualsFloat(0)){
					StopBlink();
					serif.alpha = 1f;
				}
			}

		}
		private void StopBlink(){
			if (blink != null)
			{
				blink.Stop();
			}
			blink = null;
		}

		public void Show()
		{
			visible = true;
			Tween.Create(0f, 1f, 0.4f, 0f, Utils.Easing.easeOutBack).OnStart(() =>
			{
				visible = true;
			}).OnUpdate(v =>
			{
				alpha = v;
				// The indicator slides from 30 above initY down to initY while it fades in.
				y = (1f-v)*-30f + initY;
			}).Play();
			
			blink = Routine.Parallel(new[] { Blink(), Jump() });
			UnityUtils.StartCoroutine(blink);
		}

		IEnumerator Blink()
		{
			var t = 0f;
			while(true){
				
				var n = Mathf.Sin(t+=blinkSpeed);
				// As sin goes from -1 to 1, the alpha swings between 0.2 and 1.0, and blinkSpeed
				// sets how fast it cycles.
				if(serif != null) serif.alpha = (n*0.8f+0.8f)/2f+0.2f;
				yield return null;
			}
		}

		IEnumerator Jump()
		{
			var n = 0;
			while(true){
				
				// n is compared before it is incremented, so the hop fires on every 152nd frame.
				// Each hop offsets y by up to 7 from initY over 0.2 s and eases back over 0.4 s.
				if((n++)>150){
					n = 0;
					UnityUtils.StartCoroutine(Routine.SerialTween(new[] {
						Tween.Create(0f, 1f, 0.2f, 0f, Utils.Easing.easeInExpo).OnUpdate(v => {
							y = initY + v * 7f;
						}),
						Tween.Create(1f, 0f, 0.4f, 0f, Utils.Easing.easeOutExpo).OnUpdate(v => {
							y = initY + v * 7f;
						})
					})
					             );
				}
				
				yield return null;
			}
		}
		
	}
}
