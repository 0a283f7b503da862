/*
 * Serial-code URLs are stored as one comma-joined string in UserPrefs.SerialCodeURLs and read back
 * by type. GetCachedSerialCodes splits the string and keeps URLs whose scheme contains
 * URL_SCHEME_PREFIX and whose type query value matches, then gathers their distinct serial values.
 * ClearBySerialCode rewrites the stored string without the matching URLs. Both map SerialCodeType
 * to its query value through GetTypeValue.
 */
using UnityEngine;
using System;
using BraleZo.ReversiD.Prefs;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Helpers {
	public static class SerialCodeHelper {

		public const string URL_SCHEME_PREFIX = "othellonia";

		public static List<string> GetCachedSerialCodes(SerialCodeType type) {
			// タイプ（文字列）で絞り込み
			string typeValue = GetTypeValue (type);

			// 絞り込む
			string[] urls = CachedURLs;
			if (urls == null) {
				return null;
			}
			int count = urls.Length;

			List<string> serialCodes = new List<string> ();

			for (int i = 0; i < count; ++i) {
				try {
					string item = urls [i];
					if( string.IsNullOrEmpty( item ) ) {
						continue;
					}						
					// A URL that Uri rejects throws, is logged and skipped, and the loop goes on
					// with the next entry.
					Uri uri = new Uri (urls [i]);
					
					// schemeで絞り込み
					if (!uri.Scheme.Contains (URL_SCHEME_PREFIX)) {	
						continue;
					}

					string query = uri.Query;					
					if (query == null || query == "?") {
						continue;
					}					
					// Drops the leading '?' before splitting into key=value pairs; a pair with an
					// extra '=' splits into more than two parts and is ignored.
					query = query.Substring (1);
					string[] queryParameters = query.Split ('&');
						
				    // typeに合致しているかチェック
					bool isValidType = true;
					// A URL without a type parameter stays valid, and only a different type value
					// excludes it. Example: for INPUT_SERIALCODE, "?type=incentive&serial=A"
					// yields A.
					for (int j = 0; j < queryParameters.Length; ++j) {
						string parameterItem = queryParameters [j];
						string[] parameter = parameterItem.Split ('=');
						if (parameter.Length == 2 && parameter[0] == "type") { 
							string v = parameter [1];
							if (v != typeValue) {
								isValidType = false;
								break;
							}
						}
					}
					if( ! isValidType ) {
						continue;
					}
					
					for (int j = 0; j < queryParameters.Length; ++j) {
						string parameterItem = queryParameters [j];
						string[] parameter = parameterItem.Split ('=');
						if (parameter.Length == 2 && parameter[0] == "serial") { 
							string v = parameter [1];
							// A serial found in several URLs is kept once, in first-seen order.
							if (!serialCodes.Contains (v)) {
							    serialCodes.Add (parameter[1]);								
							}
						}
					}		
				} catch (Exception e) {
					Debug.LogError (e.Message + "\n");
				}
			}
			// An empty result is returned as null, the same as when nothing is stored.
			if (serialCodes.Count == 0) {
				return null;
			}
			return serialCodes;
		}
		
		public static void ClearBySerialCode(SerialCodeType type, string serialCode) {
			string typeValue = GetTypeValue (type);
			
			// 絞り込む
			string[] urls = CachedURLs;
			if (urls == null) {
				return;
			}
			int count = urls.Length;
		
			string value = string.Empty;
			
			for( int i = 0; i < count; ++i) {
				string currentURL = urls[i];
				// Matching is by substring on the whole URL, so any URL holding both the serial
				// text and the type text is removed. Every other URL is re-joined with commas.
				if( (currentURL.Contains( serialCode )) && (currentURL.Contains( typeValue )) ) {
					// type = `incentive` で serial = `hoge` はクリア	
					continue;
				} else {
				    value = value + currentURL +",";							
				}
			}
			
			// 最後の`,`を削除
			if( value.Length > 0 ) {
				// Strips the trailing comma; when every URL was removed, the stored value becomes
				// empty.
				value = value.Substring( 0, value.Length - 1);
			}
			
			// 保存
			UserPrefs.SerialCodeURLs = value;
		}
		
		private static string CachedValue {
			get {
				return UserPrefs.SerialCodeURLs;
			}
		}
		
		// 保存値
		private static string[] CachedURLs {
			get {
				string value = CachedValue;
				if (value == null) {
					return null;
				}
				// Splitting an empty string yields one empty entry, which GetCachedSerialCodes
				// skips.
				return value.Split (',');
			}
		}
		
		private static string GetTypeValue(SerialCodeType type) {
			// Types not listed in the switch map to null.
			string typeValue = null;
			switch( type ) {
			case SerialCodeType.INPUT_SERIALCODE:
				typeValue = "incentive";
				break;
			case SerialCodeType.FRIEND_CAMPAIGN:
				typeValue = "friendCampaign";
				break;
			}
			return typeValue;
		}
		
	}
}
