/*
 * Runs a repeating timer in a coroutine. After each interval, given in seconds, it calls the
 * callback and then adds one to Counter. Start is ignored while the timer is running, and it
 * resets Counter. Stop ends the coroutine and drops the callback. If the callback is null when the
 * timer fires, the timer calls Stop itself.
 */
using UnityEngine;
using System;
using System.Collections;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main
{
/// <summary>
/// 定期的に処理を実行するタイミング制御クラス.
/// <remarks>
/// ボーナスゲージを増やすタイミング制御に使用している.
/// </remarks>
/// </summary>
public class TimmingSync 
{
	/// <summary>
	/// An interval of 3 seconds, when passed to Start.
	/// </summary>
	public const float BONUS_INTERVAL = 3f;
	public TimmingSync()
	{
	}
	public bool IsAnimating
	{
		get 
		{
			return ( mAnimationTask != null );
		}
	}
	public int Counter
	{
		get;
		private set;
	}
	public void Start( float interval, Action callback )
	{
		if( mAnimationTask != null )
		{
			return;
		}
		Counter					= 0;
		mInterval			= interval;
		mCallback			= callback;
		mAnimationTask			= Routine2.Serial( Animation() );
		UnityUtils.StartCoroutine( mAnimationTask );
	}
	public void Stop()
	{
		UnityUtils.StopCoroutine( mAnimationTask );
		mAnimationTask				= null;
		mCallback					= null;
	}
	private Action mCallback;	
	private float mInterval;
	private Routine2 mAnimationTask;
	
	private IEnumerator Animation()
	{
		// A single wait object is reused, so changing mInterval after Start has no effect on the
		// running timer.
		WaitForSeconds wait		= new WaitForSeconds( mInterval );
		
		while( true )
		{
			yield return wait;
			if( mCallback != null )
			{
				mCallback();
			}
			else
			{
				Stop();
			}
			Counter += 1;
		}
	}
}
}
