/*
 * Keeps the user's card box in memory and in an encrypted per-user file, so that card requests can
 * send only IDs and hashes. InitWithUserId loads the file for a user. CreateRequestParams lists
 * the unexpired, valid cards and remembers them by uqid. CreateResponseCards merges the server's
 * answer with those remembered cards and replaces the card box. Save writes the box when
 * mUpdateFlag is set, by default on a thread pool worker. mSaveLock guards the shared state
 * between those threads.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Threading;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;

using UnityEngine;

namespace BraleZo.ReversiD.Caches
{
	/// <summary>
	/// Cache helper for CARD_BOX.
	/// </summary>
	public class APICardCache : AppCache 
	{
		/// <summary>
		/// Each cached card stores its server fetch time as a string under this key.
		/// </summary>
		public const string CACHED_SERVER_TIME_KEY			= "_cached_time_v2_2_0";
		public const string JSON_FILE_NAME					= "cardbox.json";
		/// <summary>
		/// 1000 × 60 × 60 × 24 = 86,400,000, which is 24 hours in milliseconds.
		/// </summary>
		public const double CACHED_EXPIRE_TIME				= 1000 * 60 * 60 * 24; // mills
		

		private static ulong mUserId								= 0;
		private static string mPath;
		private static JSONArray mCachedCardBox						= new JSONArray();
		private static Dictionary<string, JSONNode> mTempCachedParamsTable 
																	= new Dictionary<string, JSONNode>();
		private static bool mUpdateFlag;
		private static readonly object mSaveLock					= new object();
		/// <summary>
		/// UserPrefsで保持しているユーザーIDと異なる場合に呼び出してファイルを更新する.
		/// </summary>
		public static void InitWithUserId( ulong userId )
		{
			// The lock covers the whole check-and-reset, so a background save never pairs one
			// user's path with another user's cards.
			lock( mSaveLock )
			if( mUserId != userId )
			{
				mUserId = userId;
				mPath	= GetUserPersistancePath( userId, JSON_FILE_NAME );
				mCachedCardBox = new JSONArray();
				mTempCachedParamsTable = new Dictionary<string, JSONNode>();
				// A missing or unreadable file leaves the empty array set just above.
				Restore();
			}
		}
		public static void DeleteCacheFile()
		{
			// The user comes from UserPrefs, not from mUserId. Because the ID is unsigned, only 0
			// is rejected here.
			ulong userId	= UserPrefs.UserId;
			if( userId <= 0 )
			{
				UnityEngine.Debug.LogWarning( string.Format( "UserIdが不正のため駒データキャッシュファイルを削除しない.\nUserId = {0}", userId ) );
				return;
			}
			mCachedCardBox = new JSONArray();
			mTempCachedParamsTable = new Dictionary<string, JSONNode>();
			string		path			= GetUserPersistancePath( userId, JSON_FILE_NAME );
			UnityEngine.Debug.Log( string.Format( "<color=lime>{0}の駒データキャッシュファイルを削除</color>\n", userId ) );
			Delete( path );
		}
		/// <summary>
		/// The parameters of CARD_BOX API.
		/// </summary>
		public static JSONArray CreateRequestParams( double now )
		{
			JSONArray ary		= new JSONArray();
			// The table is rebuilt on each request, so only cards sent in this request can be
			// matched in the response.
			mTempCachedParamsTable = new Dictionary<string, JSONNode>();
			
			foreach( JSONNode card in mCachedCardBox )
			{
				try
				{
					// Expired cards are left out of both the request and the table, so a response
					// entry for them is treated as a new card.
					if( ExpiredCachedCard( card, now ) )
					{
						continue;
					}
					
					JSONNode uqid		= card[ "card_uqid" ];
					JSONNode hash		= card[ "hash" ];
					// A card is sent only if it has card_id or card_master, plus a uqid and a
					// hash.
					if( (card[ "card_id" ] == null &&
						card[ "card_master" ] == null ) ||
						uqid == null ||
						hash == null )
					{
						UnityEngine.Debug.LogError( "uqid, hash, idが不正のため送信しない\n" + card );
						continue;
					}
					
					JSONClass param		= new JSONClass();
					param[ "card_uqid" ]= uqid;
					param[ "hash" ]		= hash;
					ary.Add( param );
					// Cards are keyed by uqid; a duplicate uqid keeps the last card seen.
					mTempCachedParamsTable[ uqid ]	= card;	
				}
				catch( Exception e )
				{
					// A card that throws is logged and skipped, and the loop goes on with the
					// rest.
					UnityEngine.Debug.LogWarning( e );
				}
			}
			return ary;
		}
		/// <summary>
		/// Merges/replaces the response and the cached card. And updates the cached card box.
		/// <remarks>
		/// Return a card box should be parsed and handled by the App::Models::CardBoxModel.
		/// </remarks>
		/// </summary>
		public static JSONArray CreateResponseCards( JSONArray cards, double retrievedServerTime )
		{
			// Stored as a string; ExpiredCachedCard parses it back.
			string time			= retrievedServerTime.ToString();
			JSONArray ary		= new JSONArray();
			lock( mSaveLock )
			{
			foreach( JSONNode newCard in cards )
			{
				string uqid		= ( string )newCard[ "card_uqid" ];
				JSONNode card	= null;
				// There are three cases. An unsent uqid means the server card is taken as new. A
				// sent card whose reply has is_busy is replaced by the reply. Otherwise the cached
				// card is kept, and only can_evolution_type is copied over.
				if( mTempCachedParamsTable.ContainsKey( uqid ) )
				{
					if( newCard[ "is_busy" ] != null )
					{
						card	= newCard;
						mUpdateFlag = true;
					}
					else
					{
						card	= mTempCachedParamsTable[ uqid ];
						if( newCard[ "can_evolution_type" ] != null )
						{
							card[ "can_evolution_type" ] = newCard[ "can_evolution_type" ].AsArray;
							mUpdateFlag = true;
						}
					}
				}
				else
				{
					card		= newCard;
					mUpdateFlag = true;
				}
				card[ CACHED_SERVER_TIME_KEY ] = time;
				ary.Add( card );
			}
			// The result is built only from the response, so cached cards the server did not
			// return are dropped.
			mCachedCardBox = ary;

			mTempCachedParamsTable	= new Dictionary<string, JSONNode>();
			}
			
			return ary;
		}
		/// <summary>
		/// Save to cached file at threading. 
		/// </summary>
		public static void Save( bool isAsync = true )
		{
			// The flag is cleared before the write is queued, so a change made while saving sets
			// it again for the next Save.
			if( !mUpdateFlag )
			{
				return;
			}
			
			mUpdateFlag = false;
			if( isAsync )
			{
				ThreadPool.QueueUserWorkItem( 
					obj => 
					{
						SaveAsync();
					}
				);
			}
			else
			{
				SaveSync();
			}
		}
		/// <summary>
		/// Sets the flag so the next Save writes this array.
		/// </summary>
		public static void Restore_ForAPICardCacheTests( JSONArray ary )
		{
			mUpdateFlag		= true;
			mCachedCardBox	= ary;
		}
		//----------------------------------------------------
		// Privates.
		//----------------------------------------------------
		private static void SaveAsync()
		{
			// Holds the lock shared with the code that changes the cards or the user.
			object a	= mSaveLock;
			Monitor.Enter( a ); 
			try
			{
				SaveSync();
			}
			finally
			{
				Monitor.Exit( a );
			}
		}
		private static void SaveSync()
		{
			// Nothing is written until InitWithUserId has set a path and a user.
			if( mPath == null || mUserId == 0 || mCachedCardBox == null )
			{
				UnityEngine.Debug.Log( "Do not save data in CardBoxCacheHelper now.\nInit with user id." );
				return;
			}
			string json		= mCachedCardBox.ToString();
			// 簡単に読み取れないように.
			AESUtils.ToZipAndEncode( ref json );
			
			Save( mPath, json ); 
		}
		private static void Restore()
		{
			string json		= Restore( mPath, null );
			try
			{
				// When json is null, nothing is parsed and the current array is kept.
				if( json != null )
				{
					AESUtils.ToDecodeAndUnzip( ref json );
					mCachedCardBox = JSON.Parse( json ).AsArray;
				}
			}
			catch( Exception e )
			{
				UnityEngine.Debug.LogError( e );
				UnityEngine.Debug.LogError( "cardbox.json is broken json file.\n" );
			}
			
			// AsArray can yield null for a non-array root, so an empty array is put back.
			if( mCachedCardBox == null )
			{
				mCachedCardBox = new JSONArray();
			}
		}
		private static bool ExpiredCachedCard( JSONNode card, double now )
		{
			// A missing or unparsable time counts as expired. For example, with ct = 1000 a card
			// expires once now exceeds 86,401,000.
			string cachedTime	= ( string )card[ CACHED_SERVER_TIME_KEY ];
			double ct;
			bool available		= double.TryParse( cachedTime, out ct );
			if( !available )
			{
				return true;
			}
			return ( now > ( ct + CACHED_EXPIRE_TIME ) );
		}
	}
}
