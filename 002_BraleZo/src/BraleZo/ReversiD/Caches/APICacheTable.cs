using UnityEngine;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Caches
{
	/// <summary>
	/// API needs to cache some datas.
	/// </summary>
	public static class	APICacheTable
	{
//Public Static Methods:
		
		// All cached data clear.
		public static void UnsetAll()
		{
			mCaches.Clear();
		}
		// Setter.
		public static void Set( string key, double time, object data )
		{
			APICacheInfo info	= new APICacheInfo();
			info.Key			= key;
			info.CachedTime		= time;
			info.CachedData		= data;
			mCaches[ key ] = info;
		}
		// Clear specific cache.
		public static void Unset( string key )
		{
			// Leaves the key with a null entry; lookups treat that the same as a missing key.
			mCaches[ key ] = null;
		}
		// Getter of cached data.
		public static object CachedData( string key )
		{
			APICacheInfo info	= Info( key );
			
			if( info == null )
			{
				return null;
			}
			return info.CachedData;
		}
		// Getter of cached time.
		public static double CachedTime( string key )
		{
			APICacheInfo info	= Info( key );
			
			if( info == null )
			{
				// Zero for a missing entry; callers check HasCache before relying on it.
				return 0d;
			}
			return info.CachedTime;
		}
		
//Private Static Methods:

		private static APICacheInfo Info( string key )
		{
			// Missing keys return null instead of throwing.
			if( mCaches.ContainsKey( key ) )
			{
				return mCaches[ key ];
			}
			else
			{
				return null;
			}
		}
		
//Private Static Properties:

		private static Dictionary<string, APICacheInfo> mCaches = new Dictionary<string, APICacheInfo>();
	}
}
