/*
 * Runs one shared fade cycle in a coroutine so that every card thumbnail reading CurrentAlpha,
 * CurrentFadeDirection and Count stays in step. Start does nothing while the cycle is already
 * running. Stop ends the coroutine and resets all three values to 0. Each pass finishes by adding
 * one to Count.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main
{
	public static class CardThumbnailAnimationSync
	{
		public static bool	IsAnimating
		{	
			get 
			{
				return ( mAnimationTask != null );
			}
		}
		
		public static float CurrentAlpha {get; private set;}
		public static int CurrentFadeDirection {get; private set;}
		public static int Count { get; private set; }
		
		public static void Start()
		{
			if( mAnimationTask != null )
			{
				return;
			}
			mAnimationTask = Routine2.Serial( Animation() );
			UnityUtils.StartCoroutine( mAnimationTask );
		}
		
		public static void Stop()
		{
			// Resets the values so thumbnails read a hidden, still state after stopping.
			UnityUtils.StopCoroutine( mAnimationTask );
			mAnimationTask = null;
			
			Count				= 0;
			CurrentAlpha		= 0;
			CurrentFadeDirection = 0;
		}
		
		private static Routine2 mAnimationTask;
		
		private static IEnumerator Animation()
		{
			WaitForSeconds wait_1		= new WaitForSeconds( 0.1f );
			WaitForSeconds wait_2		= new WaitForSeconds( 1.5f );
			WaitForSeconds wait_3		= new WaitForSeconds( 0.1f );
			
			while( true )
			{
				yield return wait_1;
				
				CurrentAlpha		= 0;
				CurrentFadeDirection = 1;
				
				// Alpha steps by 0.3 each frame: 0.3, 0.6, 0.9, 1.2. That is four frames, and then
				// the value is clamped to 1.
				while( CurrentAlpha <= 1 )
				{
					CurrentAlpha	+= 0.3f;
					yield return null;
				}
				
				CurrentAlpha		= 1;
				
				yield return wait_2;
				
				CurrentFadeDirection = -1;
				
				// Alpha falls 0.7, 0.4, 0.1, −0.2 over four frames and is then clamped to 0.
				while( CurrentAlpha >= 0 )
				{
					CurrentAlpha	-= 0.3f;
					yield return null;
				}
				
				CurrentAlpha		= 0;
				
				yield return wait_3;
				
				Count++;
			}
		}
	}
}
