/*
 * Pools UnityTTFBitmapTextField instances in one queue per TTFCacheKey, so text fields are reused
 * instead of rebuilt. Get takes a field from the key's queue and creates one when the queue is
 * empty. Cache detaches a field from the display list, clears its text and puts it back in the
 * queue named by its userData.
 */
using System;
using System.Collections.Generic;
using pumpkin.events; // for EventListener
using pumpkin.swf;
using BraleZo.ReversiD.Common; // for AppConst

using ReversidText = BraleZo.ReversiD.Common.ReversidText;

namespace BraleZo.ReversiD.Caches
{
	public static class TTFCache
	{
		static Dictionary<TTFCacheKey, Queue<UnityTTFBitmapTextField>> mData;
		
		static TTFCache()
		{
			mData = new Dictionary<TTFCacheKey, Queue<UnityTTFBitmapTextField>>();
		}
		
		public static bool Empty(TTFCacheKey key)
		{
			return !mData.ContainsKey(key) || mData[key].Count == 0;
		}
		
		public static UnityTTFBitmapTextField Get(TTFCacheKey key, pumpkin.text.TextFormat format = null)
		{
			if (!mData.ContainsKey(key)) mData[key] = new Queue<UnityTTFBitmapTextField>();
			if (Empty(key))
			{
				var txt = ReversidText.CreateField(format);
				// Tagging the field with its key is what lets Cache find the right queue later.
				txt.userData = key;
				mData[key].Enqueue(txt);
				// The format is applied only to newly created fields. A pooled field keeps the
				// format it had when it was cached.
				if (format != null) txt.textFormat = format;
			}
			
			var ret = mData[key].Dequeue();
			
			return ret;
		}
		
		public static void Cache(UnityTTFBitmapTextField txt)
		{
			if (txt == null) return;
			
			if (txt.parent != null)
			{
				txt.parent.removeChild(txt);
				txt.parent = null;
			}
			
			// The key comes from userData, so a field not created through Get must carry a
			// TTFCacheKey there.
			var key = (TTFCacheKey)txt.userData;
			if (key == TTFCacheKey.NONE)
			{
				// LightBMPで直接作成した場合は強制的にNONEが入るので、Cacheできないようにする
				return;
			}
			
			if (!mData.ContainsKey(key))
			{
				mData[key] = new Queue<UnityTTFBitmapTextField>();
			}
			
			// mUserDataKey以外の値が変更されていた場合Textは変更されないので、強制的にクリアする
			txt.text = string.Empty;
			
			//二重格納防止
			if (!mData[key].Contains(txt))
			{
				mData[key].Enqueue(txt);
			}
		}
	}
}
