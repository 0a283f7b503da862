/*
 * Schedules a 6.7 s cut that fades in and slowly dollies the camera. It fires three flash beats at
 * 1.34, 2.99 and 5.4 s, each with highlight, swing and a white flash. The sounds for the first two
 * beats depend on the result's best rarity. A vibration at 3.3 s is decided once, when the
 * animation starts.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Services;

using Common = BraleZo.ReversiD.Common;

using UnityEngine;
using DG.Tweening;


public class GachaMachineCut2 : AbstractGachaMachineCut
{
	protected override float GetTotalDuration()
	{
		return 6.7f;
	}

	protected override void StartAnimation()
	{
		FadeIn( 1f, DG.Tweening.Ease.OutQuart );

		SetUpCamera( new Vector3(0f, 0.78f, 2.6f), new Vector3( 0f, 180, 0f ) );
		// The dolly lasts 1.5 times the cut length, so the camera is still moving when the cut
		// ends.
		MoveAddCamera( new Vector3( 0f, 0f, -0.7f ), mTotalDuration * 1.5f, DG.Tweening.Ease.Linear );


		AddTimer(1.340f, () =>
			{
				Highlight(1.5f, 1.5f, 0.65f);
				Swing(0.07f);
				FadeInWhiteShort();

				switch ( mResult.BestRartiyType )
				{
					case Common.RarityType.A:
					case Common.RarityType.A_plus:
					case Common.RarityType.S:
					case Common.RarityType.S_plus:
						AudioManager.PlayAudioEvent("sfx_sys043");
						break;
					default:
						AudioManager.PlayAudioEvent("sfx_sys042");
						break;
				}
			}
		);

		AddTimer(2.990f, () =>
			{
				Highlight(1.5f, 1.5f, 0.65f);
				Swing(0.09f);
				FadeInWhiteShort();

				// Unlike the first beat, this one splits the A tiers from the S tiers.
				switch ( mResult.BestRartiyType )
				{
					case Common.RarityType.A:
					case Common.RarityType.A_plus:
						AudioManager.PlayAudioEvent("sfx_sys044");
						break;
					case Common.RarityType.S:
					case Common.RarityType.S_plus:
						AudioManager.PlayAudioEvent("sfx_sys045");
						break;
					default:
						AudioManager.PlayAudioEvent("sfx_sys042");
						break;
				}
			}
		);

		if ( IsVibrate() )
		{
			AddTimer(3.300f, () =>
				{
					Vibrate();
				}
			);
		}

		AddTimer(5.400f, () =>
			{
				Highlight(4.0f,0.65f,2.0f);
				Swing(0.1f);
				FadeInWhiteLong();

				AudioManager.PlayAudioEvent("sfx_sys046");
			}
		);
	}


	bool IsVibrate() {
		// Relies on enum order: S and every member declared after it count as S.
		var isS = (int)mResult.BestRartiyType >= (int)Common.RarityType.S;
		// Without a configured ratio table, S results always vibrate and all others never do.
		if ( StaticData.Instance.GachaVibeRatio == null ) return isS;

		var key = isS ? "s" : "not_s";
		var probability = StaticData.Instance.GachaVibeRatio[ key ].AsFloat;
		var random = UnityEngine.Random.value;
		// Random.value lies in [0, 1], so a ratio of 0.3 vibrates on about 30% of draws, 0 never
		// does, and 1 almost always does.
		return random < probability;
	}


	protected override void PlayAudios()
	{
		AddTimer(0.01f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys013");
			}
		);
		AddTimer(0.5f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys013");
			}
		);
		AddTimer(0.8f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys013");
			}
		);
		AddTimer(0.75f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys017");
			}
		);
		AddTimer(2.4f, () =>
			{
				AudioManager.PlayAudioEvent("sfx_sys017");
			}
		);
	}

	void Vibrate()
	{
		VibrateService.Start(3);
	}
}
