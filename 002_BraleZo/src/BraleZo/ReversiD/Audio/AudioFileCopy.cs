/*
 * Copies audio resource files into the directory given by DeALSetting.AudioFileBasePath. Embedded
 * resources come from audio/deal/<name>.bytes under the streaming assets path, read through WWW
 * when that path is a URL and through File otherwise; bundle resources are written from bytes the
 * caller supplies. The withBytes flag only decides whether the destination name also ends in
 * .bytes, and the existence check uses the same naming, so both calls must pass the same flag.
 */
using DnSystem.DeAL;
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Audio {
	public static class AudioFileCopy {

		public static void CopyEmbedResource( string resourceName, Action complete, bool withBytes = false ) {
			// An existing destination skips the copy and calls complete right away, before this
			// method returns.
			if ( IsExistDestinationFile( resourceName, withBytes ) ) {
				complete.Invoke();
				return;
			}
			UnityUtils.StartCoroutine(
			Routine.Serial(
				CopyEmbedResource( resourceName, withBytes ),
				Routine.Func( () => {
					complete();
					return;
				} )
			) );
		}

		public static void CopyBundleResource( string resourceName, byte[] bytes ) {
			var destPath = ConvertDestinationPath( resourceName );
			WriteBytes( destPath, bytes );
		}

		//resoureのデータがあるかどうか。
		public static bool IsExistDestinationFile( string resourceName, bool withBytes = false ) {
			var destPath = ConvertDestinationPath( resourceName, withBytes );
			return File.Exists( destPath );
		}

		static IEnumerator CopyEmbedResource( string resourceName, bool withBytes = false ) {
			var sourcePath = Path.Combine( Application.streamingAssetsPath, "audio/deal/" + resourceName );
			sourcePath += ".bytes";
			// For resourceName "x" and withBytes false, the source is ".../audio/deal/x.bytes" and
			// the destination is "<base>/x".
			var destPath = ConvertDestinationPath( resourceName, withBytes );

			//http:// or file://
			if ( sourcePath.Contains( "://" ) ) {
				WWW www = new WWW( sourcePath );
				yield return www;
				if ( www.error == null && www.isDone ) {
					WriteBytes( destPath, www.bytes );
					www.Dispose();
					yield return new WaitForSeconds( 0.2f );
				}
				else {
					Debug.Log( "www Error: " + www.error );
					www.Dispose();
				}
			}
			else {
				if ( !File.Exists( sourcePath ) ) {
					Debug.LogError( "Not found source file.\n" + sourcePath );
					yield break;
				}
				var bytes = System.IO.File.ReadAllBytes( sourcePath );
				WriteBytes( destPath, bytes );
			}
			yield return null;
		}

		static void WriteBytes( string to, byte[] bytes ) {
			//保存先のディレクトリがなかったら作る
			var destDirPath = Path.GetDirectoryName( to );
			// Creates missing parent directories so resource names containing a slash, like the
			// voice names, can be written.
			if ( !Directory.Exists( destDirPath ) ) {
				Debug.LogWarning( "新ディレクトリ作成\n" + destDirPath );
				Directory.CreateDirectory( destDirPath );
			}
			File.WriteAllBytes( to, bytes );
			Debug.Log( "ファイルのコピー - 成功.\n" + to );
		}

		static string ConvertDestinationPath( string resource, bool withBytes = false ) {
			var fileName = withBytes ? ( resource + ".bytes" ) : resource;
			var destPath = Path.Combine( DeALSetting.AudioFileBasePath, fileName );
			return destPath;
		}

	}
}
