/*
 * Schedules a 4.5 s cut. A brief camera jolt happens at 2.1 s, and in the final 2 s the camera
 * drops 1.8 while the screen fades out. Four sound events are timed between 1.3 and 2.7 s.
 */
using UnityEngine;
using BraleZo.ReversiD.Assets;


public class GachaMachineCut1 : AbstractGachaMachineCut
{
	protected override float GetTotalDuration()
	{
		return 4.5f;
	}

	protected override void StartAnimation()
	{
		float moveTime = 2f;
		// Starting at mTotalDuration minus moveTime makes the drop and the fade end together with
		// the cut.
		AddTimer(mTotalDuration - moveTime, () =>
			{
				MoveAddCamera( new Vector3( 0f, -1.8f, 0f ), moveTime, DG.Tweening.Ease.InExpo );
				FadeOut( moveTime, DG.Tweening.Ease.InQuart );
			}
		);
		AddTimer(2.1f, () =>
			{
				// The camera snaps 0.01 down at once, then bounces back up over 0.2 s.
				MoveAddCamera( new Vector3( 0f, -0.01f, 0f ), 0f, DG.Tweening.Ease.InQuad );
				MoveAddCamera( new Vector3( 0f, 0.01f, 0f ), 0.20f, DG.Tweening.Ease.OutBounce );
			}
		);
	}


	protected override void PlayAudios()
	{
		AddTimer(1.3f, () =>
			{
				AudioManager.PlayAudioEvent(mResult.Cards.Count < 10 ? "sfx_sys011" : "sfx_sys011");
			}
		);
		AddTimer(1.5f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys022");
			}
		);
		AddTimer(2.0f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys013");
			}
		);
		AddTimer(2.7f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys018");
			}
		);
	}
}
