/*
 * Base analytics event: each instance built from an event id gets a fresh request id, a creation
 * time in milliseconds and an empty payload. ToDictionary flattens these, together with platform
 * and device fields, into a sorted key/value map for reporting. Subclasses set the src_type value
 * by overriding isPlatformSourced and may extend ToDictionary. GetDefaultAnalyticsFields builds
 * the same map from an uninitialized event, with the per-event keys blanked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;
using System.Xml.Serialization;

namespace Ixdalor.Ad
{
	[System.Serializable]
	public class AnalyticsEvent : AdEvent
	{
		[XmlElement ("UserId")]
		public string UserId { get; set; }
		[XmlElement ("Payload")]
		public SerializableHashtable Payload { get; internal set;}
		[XmlElement ("RequestId")]
		public string RequestId { get; internal set;}
		[XmlElement ("CreatedTs")]
		public long CreatedTs { get; internal set;}
		[XmlElement ("LaunchUrl")]
		public string LaunchUrl { get; internal set;}

		public AnalyticsEvent (string eventId) : base(eventId)
		{
			Payload = new SerializableHashtable ();

			RequestId = generateUUID ();
			CreatedTs = DateUtil.GetCurrentMilliseconds ();
			LaunchUrl = string.Empty;
		}

		/// <summary>
		/// Leaves Payload, RequestId, UserId and LaunchUrl null and CreatedTs 0.
		/// GetDefaultAnalyticsFields and the subclasses' internal constructors use it.
		/// </summary>
		internal AnalyticsEvent () {}

		public void PutPayload(string key, string value)
		{
			// Removing first means a repeated key overwrites the old value; a null value is stored
			// as an empty string.
			if (Payload.ContainsKey (key))
				Payload.Remove (key);
			if (value == null) value = string.Empty;
			Payload.Add (key, value);
		}

		public override string ToString ()
		{
			return string.Format ("UserId={0}, Payload={1}", UserId, DicUtil.ToString (Payload));
		}

		internal virtual IDictionary<string, object> ToDictionary ()
		{
			return ToDictionary (false);
		}

		internal IDictionary<string, object> ToDictionary (bool isFirstLaunch)
		{
			Platform platform = Platform.Instance;
			// The sorted map emits keys in a stable order, and its Add throws on a duplicate, so
			// each key below must appear once.
			SortedDictionary<string, object> dict = new SortedDictionary<string, object>();
			dict.Add ("app_ver"      , platform.BundleVersion);
			dict.Add ("app_id"       , platform.AppId);
			dict.Add ("duid"         , platform.DUID);
			dict.Add ("uiid"         , platform.DUID);
			dict.Add ("bundle_id"    , platform.BundleId);
			dict.Add ("sdk_type"     , platform.SDKType);
			dict.Add ("sdk_ver"      , Const.SDKVersion);
			dict.Add ("carrier"      , platform.Carrier);
			dict.Add ("event_id"     , StringUtil.RemoveNewline (EventId));
			// "launched" is "0" only for a first launch; the parameterless ToDictionary always
			// reports "1".
			dict.Add ("launched"     , isFirstLaunch ? "0" : "1");
			// created_ts is fixed at construction while client_ts is read at this call, so a later
			// resend shows both times. For example, CreatedTs 1500 becomes the string "1500".
			dict.Add ("created_ts"   , string.Empty + CreatedTs);
			dict.Add ("client_ts"    , string.Empty + DateUtil.GetCurrentMilliseconds());
			dict.Add ("device"       , platform.DeviceModel);
			dict.Add ("model"        , platform.Model);
			dict.Add ("locale"       , platform.Locale);
			dict.Add ("accept_lang"  , platform.AcceptLang);
			dict.Add ("tz"           , platform.TimeZone);
			dict.Add ("os"           , Runtime.IsIOS() ? "I" : "A");
			dict.Add ("os_ver"       , platform.OSVer);
			// "PC" when a subclass overrides isPlatformSourced to true (launch, resume and billing
			// events), otherwise "GC".
			dict.Add ("src_type"     , isPlatformSourced() ? "PC" : "GC");
			dict.Add ("uid"          , StringUtil.RemoveNewline (UserId));
			dict.Add ("req_id"       , RequestId);
			dict.Add ("payload"      , Payload);
			dict.Add ("launch_url"   , LaunchUrl);
			dict.Add ("idfa"         , platform.IDFA);
			return dict;
		}

		protected string generateUUID ()
		{
			return Runtime.GetGUID();
		}

		protected virtual bool isPlatformSourced ()
		{
			return false;
		}

		/// <summary>
		/// The uninitialized event yields null ids and created_ts "0". The per-event keys are then
		/// given empty strings through DicUtil, and payload gets an empty Hashtable.
		/// </summary>
		internal static IDictionary GetDefaultAnalyticsFields ()
		{
			AnalyticsEvent analyticsEvent = new AnalyticsEvent ();
			IDictionary result = analyticsEvent.ToDictionary () as IDictionary;
			DicUtil.AddStr (result, "src_type", string.Empty);
			DicUtil.AddStr (result, "req_id", string.Empty);
			DicUtil.AddStr (result, "event_id", string.Empty);
			DicUtil.AddStr (result, "launched", string.Empty);
			DicUtil.AddStr (result, "uid", string.Empty);
			DicUtil.AddObj (result, "payload", new Hashtable ());
			return result;
		}
	}
}
