/*
 * Plays and stops game audio through a lazily created singleton that survives scene loads. Each
 * play call resolves an AudioData through AudioConfig, gets the loaded bank from AudioBankLoader
 * and starts the event there. BGM keeps its current event so replaying the same track is ignored,
 * and the last jingle and the last SE_MAIN or NA event are kept so they can be stopped without a
 * handle. Muting BGM drives the BGM_STEREO channel volume, while IsMuteSE makes every non-BGM play
 * return null, including jingles, voices and DIAGNOSIS sounds.
 */
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Utils;
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Audio {

public class AudioManager : MonoBehaviour {

	public const float BGM_VOLUME = 1f;
	public const float SE_VOLUME = 1f;
	public const float JINGLE_VOLUME = 1f;
	public const float VOICE_VOLUME = 1f;

	#region Singleton
	static AudioManager mInstance;
	public static AudioManager Instance {
		get {
			// After OnApplicationQuit no new object is created, so calls during shutdown get the
			// existing instance or null instead of leaving a stray object.
			if ( mFinished == false && mInstance == null ) {
				var obj = new GameObject( "_audioManager_" );
				// AddComponent runs Awake at once while mInstance is still null, so this instance
				// is kept; the field is set after Awake returns.
				mInstance = obj.AddComponent<AudioManager>();
			}
			return mInstance;
		}
	}

	public static IEnumerator PreCacheSE( params SE_MAIN[] se_main ) {
		yield return null;
	}

	public static IEnumerator PreCacheBattleSEAll() {
		yield return null;
	}

	void Awake() {
		// A second AudioManager, for example one placed in a scene, destroys its own GameObject so
		// only one survives.
		if ( mInstance != null ) {
			Destroy( this.gameObject );
			Debug.LogWarning( "[Audio] AudioManager must be singleton." );
			return;
		}
		DontDestroyOnLoad( this.gameObject );
	}

	static bool mFinished = false;
	void OnApplicationQuit() {
		mFinished = true;
	}
	#endregion

	#region SE音量関連
	/// <summary>
	/// SEを消音状態にするかどうか.
	/// </summary>
	/// <value><c>true</c> if is SE is volume mute; otherwise, <c>false</c>.</value>
	public bool IsMuteSE { get; set; }

	/// <summary>
	/// BGMを消音状態にするかどうか.
	/// </summary>
	/// <value><c>true</c> if is is BGM no volume; otherwise, <c>false</c>.</value>
	bool mMuted;
	/// <summary>
	/// Setting the flag reapplies the BGM volume immediately, giving 0 when muted and BGM_VOLUME
	/// otherwise.
	/// </summary>
	public bool IsMuteBGM {
		get { return mMuted; }
		set {
			mMuted = value;
			SetBGMVolume( BGMVolume );
		}
	}

	/// <summary>
	/// BGMボリュームを取得.
	/// </summary>
	/// <value>The BGM volume.</value>
	public float BGMVolume { get { return IsMuteBGM == false ? BGM_VOLUME : 0f; } }

	/// <summary>
	/// SEボリュームを取得.
	/// </summary>
	/// <value>The SE volume.</value>
	public float SEVolume { get { return IsMuteSE == false ? SE_VOLUME : 0f; } }

	/// <summary>
	/// ボイスボリュームを取得.
	/// </summary>
	/// <value>The voice volume.</value>
	public float VoiceVolume { get { return IsMuteSE == false ? VOICE_VOLUME : 0f; } }

	/// <summary>
	/// ジングルボリュームを取得.
	/// </summary>
	/// <value>The Jingle volume.</value>
	public float JingleVolume { get { return IsMuteSE == false ? JINGLE_VOLUME : 0f; } }
	#endregion

	#region BGM再生停止関連

	BGM mCurrentBGM = BGM.UNKNOWN;
	DnSystem.DeAL.AudioEvent mBGMAudioEvent;

	public bool IsPlayingBGM {
		get {
			return true;
		}
	}

	public IEnumerator StopBGM( float muteTime = 0f ) {
		if ( muteTime > 0f ) {
			Debug.LogError( "フェードはさせたくないという依頼に対応したため, \nmuteTimeは無視されます。" );
			muteTime = 0f;
		}
		if ( mBGMAudioEvent != null ) {
			if ( muteTime <= 0f ) {
				mBGMAudioEvent.Stop();
			}
			else {
				mBGMAudioEvent.Stop( muteTime );
			}
		}
		// Clearing the event lets a later PlayBGM of the same track start again instead of
		// returning early.
		mBGMAudioEvent = null;
		yield return new WaitForSeconds( muteTime );
	}

	/// <summary>
	/// volume
	/// </summary>
	/// <param name="newBGM">New BGM.</param>
	/// <param name="volume">Volume.</param>
	/// <param name="fadeInTime">Fade in time.</param>
	/// <param name="fadeOutTime">Fade out time.</param>
	public void PlayBGM( BGM newBGM,
						 float volume = -1f,
						 float fadeInTime = 0f,
						 float fadeOutTime = 0f ) {
		if ( fadeInTime > 0f || fadeOutTime > 0f ) {
			Debug.LogError( "フェードはさせたくないという依頼に対応したため, \nfadeInTime, fadeOutTimeは無視されます。" );
			fadeInTime = 0;
			fadeOutTime = 0;
		}
		Debug.Log( "[Audio] Play Audio" + "\nBGM: " + newBGM.ToString() );
		// The same track with a live event returns early, so repeated calls do not restart it.
		if ( mBGMAudioEvent != null && mCurrentBGM == newBGM ) {
			Debug.Log( "[Audio] すでに再生済み.\n" );
			return;
		}
		// mCurrentBGM is set and the old event cleared before the lookup, so if the lookup or the
		// bank fails, the next call for this track retries.
		mCurrentBGM = newBGM;
		if ( mBGMAudioEvent != null ) { mBGMAudioEvent.Stop(); }
		mBGMAudioEvent = null;
		var data = AudioConfig.Data( mCurrentBGM );
		if ( data == null ) {
			Debug.LogError( "[Audio] " + mCurrentBGM + " not defined.\n" );
			return;
		}
		// BGM finds its bank by the grouped enum, while Play below uses the JSON bank name.
		var bank = AudioBankLoader.Get( data.Bank );
		if ( bank == null ) {
			Debug.LogError( "[Audio] Not load bank.\n" );
			Debug.LogError( data );
			return;
		}
		var eventName = data.EventName;
		if ( fadeInTime == 0 ) {
			mBGMAudioEvent = bank.PlayEvent( eventName );
		}
		else {
			mBGMAudioEvent = bank.PlayEvent( eventName, fadeInTime );
		}
		// A negative volume, the default, means BGM_VOLUME; SetBGMVolume still sends 0 while
		// muted.
		if ( volume < 0 ) {
			volume = BGM_VOLUME;
		}
		SetBGMVolume( volume );
	}
	#endregion

	public void SetBGMVolume( float newVolume ) {
		// Mute is applied first and the result clamped to 0..1, e.g. 1.5 becomes 1 and -0.2
		// becomes 0; the volume goes to the whole BGM_STEREO channel, and nothing happens before
		// the project is ready.
		var sendVolume = ( IsMuteBGM == false ) ? newVolume : 0f;
		if ( sendVolume < 0 ) {
			sendVolume = 0f;
		}
		else if ( sendVolume > 1 ) {
			sendVolume = 1f;
		}
		var channel = AudioConfig.Channel( AUDIO_CHANNEL.BGM_STEREO );
		if ( channel == null ) {
			return;
		}
		channel.SetVolume( sendVolume );
	}

	#region Jingle
	DnSystem.DeAL.AudioEvent mLastJingleAudioEvent;

	/// <summary>
	/// 前のジングルを止めてからジングルを再生します
	/// </summary>
	/// <param name="jingle">Index.</param>
	public DnSystem.DeAL.AudioEvent PlayJingle( JINGLE jingle ) {
		// If Play returns null because SE is muted or the jingle is undefined, the stored event
		// becomes null as well.
		StopJingle();
		var data = AudioConfig.Data( jingle );
		mLastJingleAudioEvent = Play( data );
		return mLastJingleAudioEvent;
	}

	/// <summary>
	/// e must not be null; Play returns null when SE is muted or the lookup fails.
	/// </summary>
	public void StopJingle( DnSystem.DeAL.AudioEvent e ) {
		e.Stop();
	}

	public void StopJingle() {
		if ( mLastJingleAudioEvent != null ) {
			mLastJingleAudioEvent.Stop();
		}
	}
	#endregion

	DnSystem.DeAL.AudioEvent mLastSEAudioEvent = null;

	#region SE
	/// <summary>
	/// SEを再生します.
	/// </summary>
	/// <returns>The SE.</returns>
	/// <param name="se">Se.</param>
	public DnSystem.DeAL.AudioEvent PlaySE( SE_MAIN se ) {
		var data = AudioConfig.Data( se );
		mLastSEAudioEvent = Play( data );
		return mLastSEAudioEvent;
	}
	#endregion

	#region BATTLE SE
	/// <summary>
	/// バトルSEを再生します。
	/// </summary>
	/// <param name="se">Se.</param>
	public DnSystem.DeAL.AudioEvent PlaySE( SE_BATTLE se ) {
		// Battle SE events are not stored in mLastSEAudioEvent, so StopSE() cannot stop them; keep
		// the returned event and pass it to StopSE(e).
		var data = AudioConfig.Data( se );
		return Play( data );
	}
	#endregion

	#region NATIONSE
	public DnSystem.DeAL.AudioEvent PlaySE( NA na ) {
		var data = AudioConfig.Data( na );
		mLastSEAudioEvent = Play( data );
		return mLastSEAudioEvent;
	}
	#endregion

	#region SE停止
	public void StopSE( DnSystem.DeAL.AudioEvent e ) {
		e.Stop();
	}

	/// <summary>
	/// Only the most recent SE_MAIN or NA event is stopped; earlier ones keep playing.
	/// </summary>
	public void StopSE() {
		if ( mLastSEAudioEvent != null ) {
			mLastSEAudioEvent.Stop();
		}
	}
	#endregion

	#region VOICE
	public IEnumerator PlayVoice( string cardId, string voiceId, VOICE type ) {
		//Android, iOS以外ではボイスは鳴らしません。
		if ( Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer ) {
			yield break;
		}
		// Empty ids end the coroutine before any lookup, so no error is logged for them.
		if ( string.IsNullOrEmpty( cardId ) || string.IsNullOrEmpty( voiceId ) ) {
			yield break;
		}
		// A missing resource logs inside BattleVoiceData and then plays nothing, because Play
		// returns on null data.
		var data = AudioConfig.BattleVoiceData( cardId, voiceId, type );
		Play( data );
		yield return null;
	}


	public DnSystem.DeAL.AudioEvent PlayMainVoice( string cardId, string voiceId ) {
		var data = AudioConfig.MainVoiceData( cardId, voiceId );
		return Play( data );
	}
	#endregion

	#region DIAGNOSIS
	public DnSystem.DeAL.AudioEvent PlayDIAGNOSIS( DIAGNOSIS key ) {
		var data = AudioConfig.Data( key );
		return Play( data );
	}
	#endregion

	#region Play
	DnSystem.DeAL.AudioEvent Play( AudioData data ) {
		// Null data means the lookup has already logged its error; the SE mute applies to every
		// sound routed through here.
		if ( data == null || IsMuteSE ) {
			return null;
		}

		var bank = AudioBankLoader.Get( data.BankName );//チャンネルもバンクも同じ。
		if ( bank == null ) {
			Debug.LogError( "[Audio] Not load bank.\n" + data.BankName );
			Debug.LogError( data );
			return null;
		}
		Debug.Log( "[Audio] Play event.\n" + data );
		return bank.PlayEvent( data.EventName );
	}
	#endregion


}

}
