/*
 * Plays the conveyor cut, whose length depends on the number of cards drawn. Ready locates the
 * belt animations for the best rarity and stops them. At 1.5 s a coroutine started on
 * mGachaMachineMain restarts the belts and slides each piece in Othellos along z with staggered
 * delays. The belts stop again after the last piece's move time.
 */
using UnityEngine;
using BraleZo.ReversiD.Assets;
using System.Collections.Generic;

using DG.Tweening;


public class GachaMachineCut3 : AbstractGachaMachineCut
{
	
	public List<GameObject> Othellos = new List<GameObject>();
	UnityEngine.Animation[] mBeltConveyorAnims;


	public override void Destroy() {
		base.Destroy();
		Othellos = null;
		mBeltConveyorAnims = null;
	}

	public override void Ready() {
		// The rarity string fills both placeholders, so the child objects must follow that naming
		// for each rarity; otherwise Find returns null.
		var conveyorPath = string.Format("GameObject_CC_Cut3/GameObject_CC_Cut3_{0}/beltconver_anm_{0}", mBestRarityString);

		var conveyor = mCut.transform.Find(conveyorPath);
		mBeltConveyorAnims = conveyor.GetComponentsInChildren<UnityEngine.Animation>();
		foreach ( var anim in mBeltConveyorAnims ) anim.Stop();
	}


	protected override float GetTotalDuration()
	{
		var resultLength = mResult.Cards.Count;

		float totalDuration = 0f;

		switch (resultLength)
		{
			case 10:
				totalDuration = 5.8f;
				break;
			case 11:
				totalDuration = 6.2f;
				break;
			case 1:
				totalDuration = 3.5f;
				break;
			default:
				Debug.LogError( "Unexpected card counts.\n" );
				// Any count other than 1, 10 or 11 is logged as an error and falls back to the
				// 11-card length.
				totalDuration = 6.2f;
				break;
		}

		return totalDuration;
	}


	protected override void StartAnimation()
	{
		Highlight(2f,2f,0.65f);
		SetUpCamera( new Vector3(0f, 0.72f, 2.4f), new Vector3(11.42119f, 180, 0f) );
		MoveAddCamera( new Vector3( 0f, -0.1f, 0f ), 1f, DG.Tweening.Ease.OutBounce );

		AddTimer(1.5f, () =>
			{
				mGachaMachineMain.StartCoroutine( ShowOthellos() );
			}
		);
	}


	protected override void PlayAudios()
	{
		AddTimer(0.2f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys018");
			}
		);

		AddTimer(0.2f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys013");
			}
		);
	}


	/// <summary>
	/// With ten pieces, piece i starts after i × 0.25 s and takes 1.5 s. The last piece takes
	/// 0.5625 s to z 0.78 after a 2.25 s delay, so the belts stop at 2.8125 s, while piece 8 (delay
	/// 2, time 1.5) is still moving.
	/// </summary>
	System.Collections.IEnumerator ShowOthellos() {
		AudioManager.PlayAudioEvent("sfx_sys021");

		foreach ( var anim in mBeltConveyorAnims )
		{
			anim.Play();
		}

		int i = 0;
		float totalTime = 0f;
		foreach ( var othello in Othellos )
		{
			float z = 2f;
			float time = 1.5f;
			float delay = i * 0.25f;
			if ( i == Othellos.Count - 1 ) {
				z = 0.78f;
				time = time * 0.375f;
			}

			totalTime = time + delay;

			ShowOthello( othello, time, delay, z );
			i++;
		}


		// For an empty list totalTime stays 0, so the belts start and stop almost at once.
		yield return new WaitForSeconds( totalTime );

		foreach ( var anim in mBeltConveyorAnims )
		{
			anim.Stop();
		}
	}


	void ShowOthello( GameObject go, float time, float delay, float z ) {
		go.SetActive(true);

		// Moves the world position, so x and y also end at 0, not only z.
		go.transform.
			DOMove(new Vector3(0.0f, 0.0f, z), time).
			SetDelay(delay).
			SetEase(Ease.Linear);
	}
}
