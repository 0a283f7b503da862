/*
 * Reads the audio JSON file and fills the dictionaries handed in by AudioConfig.Ready. Mixer
 * groups are only validated, and a missing file or a channel tag that is not an AUDIO_CHANNEL
 * aborts the whole parse with an exception. Each bank is then read inside its own try, so a
 * failing bank is logged and skipped from the failing event on, while entries it already added
 * stay in the tables. Only banks whose events all succeed are recorded in bankNames.
 */
using DnSystem.DeAL;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Audio {

	/// <summary>
	/// オーディオ設定のJSONファイルをパースしてAudioConfigクラスを作るクラスです。
	/// 前提：AudioLoaderが動く場合の設定部分です。=> assets/audioconfig.jsonで設定.
	/// ※AudioControlManagerはAudioLoaderとは別の負担です。
	/// 流れ：1. assets/audioconfig.jsonをパースしてAudioConfigを作る。
	/// 2. AudioLoaderで設定情報に従ってsoundbankファイルをダウンロードする。
	/// 3. AudioControlManagerで音楽を再生する。
	/// </summary>
	public static class AudioConfigParser {

		public static void Parse(
			string path,
			Dictionary<string, bool> bankNames,
			Dictionary<AUDIO_BANK, List<AudioData>> banks,
			Dictionary<string, Dictionary<string, AudioData>> events,
			Dictionary<string, AudioData> embeds,
			Dictionary<string, AudioData> resoueces ) {

			var exist = System.IO.File.Exists( path );
			if ( !exist ) {
				throw new Exception( "JSONファイルが見つかりませんでした >>> " + path );
			}
			var content = System.IO.File.ReadAllText( path );
			var config = SimpleJSON.JSONNode.Parse( content );
			////////////////////////
			// Channelの取得とチェック
			//////////////////////
			var channels = config["audioMixer"]["audioMixGroups"].AsArray;
			Debug.Log( string.Format( "チャンネル設定のバリデーション.\nChannel count is {0}", channels.Count ) );
			foreach ( JSONClass channel in channels ) {
				try {
					var tag = ( string ) channel["tag"];
					var count = channel["channelCount"].AsInt;
					var startVolume = channel["startVolume"].AsFloat;
					// A tag whose channelCount does not match STEREO or MONO is only logged;
					// parsing goes on.
					if ( tag.IndexOf( "STEREO" ) >= 0 && count != 2 ) {
						Debug.LogError( "STEREOの場合はchannelCountは2を指定してください." );
					}
					else if ( tag.IndexOf( "MONO" ) >= 0 && count != 1 ) {
						Debug.LogError( "MONOの場合はchannelCountは1を指定してください." );
					}
					if ( startVolume < 0f || startVolume > 1f ) {
						Debug.LogError( "startVolumeは、0〜1のfloat型で指定してください." );
					}
					// Enum.Parse is case-sensitive and throws for a tag outside AUDIO_CHANNEL; the
					// catch rewraps that and ends Parse.
					var ch = ( AUDIO_CHANNEL ) Enum.Parse( typeof( AUDIO_CHANNEL ), tag );
					Debug.Log( ch + " Channel Founded.\n" );
				}
				catch ( Exception e ) {
					var message = "Channel要素のパースに失敗.\\n" + e.Message;
					throw new Exception( message );
				}
			}
			////////////////////////
			// Bankの取得
			///////////////////////
			var audioBanks = config["audioBanks"].AsArray;
			Debug.Log( string.Format( "<color=lime>バンクとイベントのバリデーション.\nBank count is{0}</color>", audioBanks.Count ) );
			foreach ( JSONClass audioBank in audioBanks ) {
				try {
					//////////
					// リソースの取得
					/////////
					var resources = new Dictionary<string, JSONNode>() ;
					// Indexes this bank's resources by name so each event can find its format and
					// channel count; a repeated name keeps the last entry.
					var jons = audioBank["audioResources"].AsArray;
					foreach ( JSONNode json in jons ) {
						resources[( string ) json["name"]] = json;
					}
					/////////////
					//BankNameを追加
					////////////
					var embed = false;
					var key = ( string ) audioBank["name"];
					var audios = audioBank["audioEvents"].AsArray;
					// A bank whose name contains EMBED marks every one of its events as embedded.
					if ( key.IndexOf( "EMBED" ) >= 0 ) {
						embed = true;
					}
					var bankEnum=AUDIO_BANK.UNKNOWN;
					// All voice banks share the single VOICE_BANKS key, so their events end up in
					// one list; any other name must match an AUDIO_BANK member exactly.
					if(AudioConfig.IsVoiceBankName(key)){
						bankEnum = AUDIO_BANK.VOICE_BANKS;
					}
					else{
						bankEnum = ( AUDIO_BANK ) Enum.Parse( typeof( AUDIO_BANK ), key );
						Debug.Log( bankEnum + " Bank Founded.\n" );
					}
					
					foreach ( JSONNode audio in audios ) {
						/////////////
						//AudioDataを追加
						////////////
						var eventName = ( string ) audio["name"];
						var resourceName = ( string ) audio["resourceName"];
						var channel = ( string ) audio["channel"];
						//Resourceを探す。
						if ( !resources.ContainsKey( resourceName ) ) {
							throw new Exception( resourceName + "のリソース設定がありません." );
						}
						var format = ( string ) resources[resourceName]["format"];
						var channelEnum = ( AUDIO_CHANNEL ) Enum.Parse( typeof( AUDIO_CHANNEL ), channel );
						// The raw JSON bank name goes into BankName, which AudioManager.Play uses
						// to fetch the loaded bank, while bankEnum is the grouped key used by
						// Banks.
						var data = new AudioData( embed, key, eventName, resourceName, format, channelEnum, bankEnum );
						/////////////
						//Validation
						////////////
						var ccount=resources[resourceName]["channelCount"].AsInt;
						if ( channel.IndexOf( "STEREO" ) >= 0 && ccount != 2 ) {
							Debug.LogError( "STEREOの場合はchannelCountは2を指定してください.\n" + resourceName);
						}
						else if ( channel.IndexOf( "MONO" ) >= 0 && ccount != 1 ) {
							Debug.LogError( "MONOの場合はchannelCountは1を指定してください.\n" + resourceName );
						}
						//リソースに重複がないか
						if ( resoueces.ContainsKey( data.ResourceName ) ) {
							throw new Exception( eventName + "はすでに定義されています." );
						}
						//リソース定義をグローバルに保存
						resoueces[data.ResourceName] = data;
						//EMBED_をEMBEDSに保存
						if ( embed ) {
							embeds[data.ResourceName] = data;
						}
						//バンク定義を保存
						if( ! banks.ContainsKey( bankEnum ) ){
							banks[bankEnum] = new List<AudioData>();
						}
						banks[bankEnum].Add( data );
						//イベント定義を保存
						var splits = eventName.Split( '.' );
						if ( splits.Length > 1 ) {//ドットがっあったら
							var enumName = splits[0];
							if ( !events.ContainsKey( enumName ) ) {
								events[enumName] = new Dictionary<string, AudioData>();
							}
							//イベント名被りチェック
							if ( events[enumName].ContainsKey( eventName ) ) {
								throw new Exception( eventName + "はすでに定義されています." );
							}
							//問題がなければ、
							events[enumName][eventName] = data;

							//enumで用意した値かどうかチェック
							switch ( enumName ) {
							case "BGM":
								break;
							case "SE_MAIN":
								break;
							case "SE_BATTLE":
								break;
							case "JINGLE":
								break;
							case "NA":
								break;
							case "DIAGNOSIS":
								break;
							default:
								//ここにくるのは間違い
								Debug.LogError( "Event名: " + eventName + "の名前が不正です.紐づくenum定義が見つかりません." );
								break;
							}
						}
						else if( bankEnum!=AUDIO_BANK.VOICE_BANKS ){
							throw new Exception( "Event名: " + eventName + "の名前が不正です." );
						}
					}
					//bankNameを保存
					bankNames[key] = true;
				}
				catch ( Exception e ) {
					var message = "Bank要素のパースに失敗.\n" + e.Message;
					Debug.LogError( message);
				}
			}
		}
	}

}
