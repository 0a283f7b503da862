using UnityEngine;
using System;
using System.IO;

namespace MeldaNia.Sound
{
	/// <summary>
	/// Oggファイルをストリーミングで再生するためのC#ユーティリティクラス。
	/// </summary>
	public class AudioClipStream : IDisposable
	{

		/// <summary>
		/// Ogg作業領域のハンドル。
		/// </summary>
		private	IntPtr			handle;

		/// <summary>
		/// Oggの長さ。
		/// </summary>
		private	int				lengthSamples;

		/// <summary>
		/// Oggのチャンネル数。
		/// </summary>
		private	int				channels;

		/// <summary>
		/// Oggの周波数。
		/// </summary>
		private	int				frequency;

		/// <summary>
		/// 再生用のAudioClip。
		/// </summary>
		private UnityEngine.AudioClip	audioClip;
		
		/// <summary>
		/// 今までにデコードしたデータの量。
		/// </summary>
		private	int				decodedSampleCount;
		
		/// <summary>
		/// ロック用のオブジェクト。
		/// </summary>
		private	object			lockObject;

		/// <summary>
		/// 次回リード時の読み込み位置。-1なら現在位置から。
		/// </summary>
		private	int				readPosition;
		
		/// <summary>
		/// ファイル名
		/// </summary>
		public AudioClipStream( string oggFilePath )
		{

			readPosition	= -1;

			// The native decoder fills the handle and stream format through ref; a nonzero error
			// code aborts construction.
			int ret = OggDecoderCaller.OpenResourceFromFile( oggFilePath, ref handle, ref lengthSamples, ref channels, ref frequency );

			if( ret != (int)OggDecoder.ErrorCode.Normal ){
				throw( new IOException() );
			}

			audioClip			= null;
			readPosition		= -1;
			decodedSampleCount	= 0;
			lockObject			= new object();
		}

		/// <summary>
		/// バッファー
		/// </summary>
		public AudioClipStream( byte[] oggData )
		{

			readPosition	= -1;
			int ret = OggDecoderCaller.OpenResourceFromMemory( oggData, oggData.Length, ref handle, ref lengthSamples, ref channels, ref frequency );

			if( ret != (int)OggDecoder.ErrorCode.Normal ){
				throw( new IOException() );
			}

			audioClip			= null;
			readPosition		= -1;
			decodedSampleCount	= 0;
			lockObject			= new object();
		}

		/// <summary>
		/// Oggの長さ。
		/// </summary>
		public	int				LengthSamples
		{

			get{ return lengthSamples; }

		}


		/// <summary>
		/// Oggデコード済みデータの量。
		/// </summary>
		public	int				DecodedSampleCount
		{

			get{ return decodedSampleCount; }

		}

		/// <summary>
		/// AudioClipを返す。
		/// 必要なサイズの無音AudioClipを返す。
		/// </summary>
		public UnityEngine.AudioClip GetAudioClip( String name, bool is3D )
		{
			if( audioClip == null ) {
				// Created once and lazily as a streamed clip; Unity pulls PCM through OnDataRead
				// and seeks through OnChangePosition.
				audioClip = AudioClip.Create( name, lengthSamples, channels, frequency, is3D, true, new AudioClip.PCMReaderCallback( OnDataRead ), new AudioClip.PCMSetPositionCallback( OnChangePosition ) );
			}

			return audioClip;
		}
		
		/// <summary>
		/// AudioSourceからのデータのリード要求。
		/// </summary>
		private void OnDataRead( Single[] data )
		{

			// data is interleaved, so the frame count is length divided by channel count; 4096
			// floats in stereo is 2048 frames.
			int count = data.Length / channels;
			int read = 0;

			// A zero handle means disposed; reads then yield silence.
			// Read and Dispose share this lock so the handle is not closed during a decode.
			lock( lockObject ) {
				if( handle != IntPtr.Zero ){
					read = OggDecoderCaller.ReadResource( handle, data, count, readPosition, 0 );
				}
			}
			
			int readSmaples = read * channels;
			
			if( data.Length - readSmaples > 0 ){
				// Zero-fills the tail when fewer frames were decoded, e.g. at end of stream, so
				// stale data is not played.
				Array.Clear( data, readSmaples, data.Length - readSmaples );
			}
			
			// After a seek the decoded count restarts from the new position instead of
			// accumulating.
			if( readPosition > -1 ){
				decodedSampleCount = readPosition + read;
			}else{
				decodedSampleCount += read;
			}

			// The seek applies to one read only; later reads continue from the decoder's current
			// position.
			readPosition = -1;
		}
		
		/// <summary>
		/// AudioSourceからの位置変更要求。
		/// </summary>
		private void OnChangePosition( Int32 newPosition )
		{

			// Stored and applied on the next read.
			readPosition = newPosition;

		}
		
		/// <summary>
		/// Close
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		~AudioClipStream()
		{
			// Finalizer frees the native handle if Close was never called.
			Dispose();
		}
		
		public void Dispose()
		{
			// A handle already zeroed makes repeated Dispose calls do nothing.
			if( handle != IntPtr.Zero ){
				lock( lockObject ) {
					OggDecoderCaller.CloseResource( handle );
					handle = new IntPtr(0);
				}
			}
		}
	};
}
