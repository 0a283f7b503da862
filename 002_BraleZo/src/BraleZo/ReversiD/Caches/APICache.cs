/*
 * Base for one-shot API caches backed by APICacheTable under mAPIKey. Retrieve stores the
 * callbacks. If the table holds data that is still fresh, it answers from the cache without
 * storing again; otherwise the subclass's Retrieve calls the API, which ends in Success or Fail.
 * Success stores the data with the last server time and calls back; Fail clears the entry. Both
 * then call Destroy, which drops the callbacks, so each instance answers one request.
 */
using System;

namespace BraleZo.ReversiD.Caches
{
	public abstract class APICache<T>
	{
		public APICache()
		{
		}
		public virtual void Destroy()
		{
			mFailureCallback	= null;
			mSuccessCallback	= null;
		}
		public void Retrieve( Action<T> successCallback, Action<APIError> failureCallback )
		{
			mSuccessCallback	= successCallback;
			mFailureCallback	= failureCallback;
			if( !Required() )
			{		
				// Cached data is reported with newRetrieved false, so the table entry and its time
				// are left as they were.
				Success( ( T )CachedData, false );
				return;
			}
			Retrieve();
		}
		public void Clear()
		{
			APICacheTable.Unset( mAPIKey ); 
		}
		public override string ToString()
		{
			return "[ " + mAPIKey + " ]" ;
		}
		protected abstract void Retrieve();
		protected Action<T> mSuccessCallback;
		protected Action<APIError> mFailureCallback;
		protected string mAPIKey;
		protected double mCacheInterval;
		
		
		protected bool HasCache
		{
			get 
			{
				return CachedData != null;
			}
		}
		protected object CachedData
		{
			get 
			{
				object data			= APICacheTable.CachedData( mAPIKey );
				return data;
			}
		}
		protected bool ExpiredCache
		{
			get 
			{
				if( !HasCache )
				{
					return true;
				}
				return IsExpired( APICacheTable.CachedTime( mAPIKey ) );
			}
		}
		protected virtual bool Required()
		{
			// ExpiredCache is already true when there is no cache.
			return !HasCache || ExpiredCache;
		}
		protected virtual void Success( T data, bool newRetrieved = true )
		{
			if( newRetrieved )
			{
				// Stamped with the last server time, which IsExpired later compares against the
				// current clock.
				APICacheTable.Set( mAPIKey, APIClock.Instance.LastServerTime, data );
			}
			if( mSuccessCallback != null )
			{
				mSuccessCallback( data );
			}
			Destroy();
		}
		protected virtual void Fail( APIError apiError  )
		{
			// A failed call also removes any older cached value for this key.
			Clear();
			if( mFailureCallback != null )
			{
				mFailureCallback( apiError );
			}
			Destroy();
		}
		/// <summary>
		/// The entry is expired when the elapsed time is greater than mCacheInterval, or when the
		/// local date has changed since it was stored. For example, with an interval of 300000 an
		/// entry 200000 old stays valid unless midnight has passed.
		/// </summary>
		protected bool IsExpired( double time )
		{
			double via		= ViaTime( time );
			bool isExpired	= via > mCacheInterval;
			
			if( !isExpired )
			{
				isExpired	= !BraleZo.ReversiD.Utils.DateTimeUtils.IsSameLocalDate( time, APIClock.Instance.Now );
				if( isExpired )
				{
					UnityEngine.Debug.LogWarning( "日付が変わった場合もキャッシュを無効\n" );
				}
			}
			return isExpired;
		}
		protected double ViaTime ( double time )
		{
			double now	= APIClock.Instance.Now;
			return now - time;
		}
	}	
}
