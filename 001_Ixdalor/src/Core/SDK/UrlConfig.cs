/*
 * Holds the base addresses the SDK builds requests from: web pages shown in dialogs, the JSON-RPC
 * endpoint that the ad loaders call, and the analytics endpoint. initialize must run before any of
 * these is read, because the properties stay null until it sets them. It first picks the address
 * set for the region and server type. If the IXDALOR_AD_SERVER environment variable is set, it
 * then replaces every address so that all of them point at that one server.
 */
using System;

namespace Ixdalor.Core.SDK
{
	
	
	internal class URLConfig
	{
		
		#region Static field
			
		/// <summary>
		/// The setters are private, so only initialize changes these values, and they are shared
		/// across the whole process.
		/// </summary>
		public static String SP_WEB_BASE_DOMAIN { get; private set; }
		
		public static String SP_WEB_BASE_URL { get; private set; }
		
		public static String SP_WEB_BASE_SSL_URL { get; private set; }
				
		public static String PF_API_DOMAIN { get; private set; }
		
		public static String PF_API_DOMAIN_SSL_URL_v203 { get; private set; }
		
		public static String ANALYTICS_URL { get; private set; }
		#endregion

		#region Method
		/// <summary>
		/// Only region 1 has a case, so any other region leaves every address null unless the local
		/// setting fills them in.
		/// </summary>
		public static void initialize(ServerConfig.ServerType serverType, int region = 1)
		{			
			switch(region){
			case 1:
				SetURLJP(serverType);
				break;
			}
			// A setting points every endpoint at one server on this machine instead, such as the
			// ad server stand-in (stubs/AdServer): IXDALOR_AD_SERVER=http://127.0.0.1:8780/
			string localServer = Environment.GetEnvironmentVariable(LOCAL_SERVER_SETTING);
			if (!String.IsNullOrEmpty(localServer)) {
				// new Uri throws UriFormatException on a relative or malformed value, so a bad
				// setting makes initialize fail rather than being ignored.
				SetURLLocal(new Uri(localServer));
			}
		}

		private const string LOCAL_SERVER_SETTING = "IXDALOR_AD_SERVER";

		/// <summary>
		/// Keeps each endpoint's path: the JSON-RPC API under /social/api/jsonrpc/v2.03, the
		/// analytics events at the root.
		/// </summary>
		private static void SetURLLocal(Uri server)
		{
			string baseUrl = server.GetLeftPart(UriPartial.Authority) + "/";
			// Host leaves out the port while Authority keeps any non-default port, so the web
			// domain holds only the host name and the API domain may include a port.
			URLConfig.SP_WEB_BASE_DOMAIN = server.Host;
			URLConfig.SP_WEB_BASE_URL = baseUrl;
			// The plain and SSL web bases are the same here, and both take their scheme from the
			// setting.
			URLConfig.SP_WEB_BASE_SSL_URL = baseUrl;
			URLConfig.PF_API_DOMAIN = server.Authority;
			URLConfig.PF_API_DOMAIN_SSL_URL_v203 = baseUrl + "social/api/jsonrpc/v2.03";
			URLConfig.ANALYTICS_URL = baseUrl;
		}
		
		
		private static void SetURLJP(ServerConfig.ServerType type)
		{			
			switch(type){	
			case ServerConfig.ServerType.production:
				{
					//WebURL					
					URLConfig.SP_WEB_BASE_DOMAIN = "sp.web.example";
					URLConfig.SP_WEB_BASE_URL = "http://sp.web.example/";			
					URLConfig.SP_WEB_BASE_SSL_URL = "https://ssl.sp.web.example/";				
					
					URLConfig.PF_API_DOMAIN = "sp.platform.example";
					// The API URL is built from PF_API_DOMAIN set on the line above, so the two
					// assignments must stay in this order; the same holds in every case below.
					URLConfig.PF_API_DOMAIN_SSL_URL_v203 = "https://ssl." + URLConfig.PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";					
					
					URLConfig.ANALYTICS_URL = "https://event-api.analytics.example";
					break;
				}
			case ServerConfig.ServerType.sandbox:
				{
					//WebURL
					URLConfig.SP_WEB_BASE_DOMAIN = "sb-sp.web.example";
					URLConfig.SP_WEB_BASE_URL = "http://sb-sp.web.example/";
					URLConfig.SP_WEB_BASE_SSL_URL = "http://sb-sp.web.example/";
						
					URLConfig.PF_API_DOMAIN = "sb.sp.platform.example";
					URLConfig.PF_API_DOMAIN_SSL_URL_v203 = "https://ssl." + URLConfig.PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";					
					
					URLConfig.ANALYTICS_URL = "https://sb-event-api.analytics.example";
					break;
				}
			case ServerConfig.ServerType.test_service:
				{
					//WebURL
					URLConfig.SP_WEB_BASE_DOMAIN = "sp.test-pf.example";
					URLConfig.SP_WEB_BASE_URL = "http://sp.test-pf.example/";
					URLConfig.SP_WEB_BASE_SSL_URL = "http://ssl.sp.test-pf.example/";					

					URLConfig.PF_API_DOMAIN = "mstg.sp.platform.example";
					// In test_service, dev_service and dev_sandbox the API endpoint uses http,
					// while production and sandbox use https.
					URLConfig.PF_API_DOMAIN_SSL_URL_v203 = "http://" + URLConfig.PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
					
					URLConfig.ANALYTICS_URL = "https://dev-sb-event-api-dev6316.test.web.example";
					break;
				}
			case ServerConfig.ServerType.dev_service:
				{
					//WebURL
					URLConfig.SP_WEB_BASE_DOMAIN = "sp.test.web.example";
					URLConfig.SP_WEB_BASE_URL = "http://sp.test.web.example/";
					URLConfig.SP_WEB_BASE_SSL_URL = "https://ssl.sp.test.web.example/";

					URLConfig.PF_API_DOMAIN = "mstg.sp.platform.example";
					URLConfig.PF_API_DOMAIN_SSL_URL_v203 = "http://" + URLConfig.PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
					
					URLConfig.ANALYTICS_URL = "https://dev-event-api-dev6316.sp.test.web.example";
					break;
				}
			case ServerConfig.ServerType.dev_sandbox:
				{
					//WebURL
					URLConfig.SP_WEB_BASE_DOMAIN = "dev-sb-sp.test.web.example";
					URLConfig.SP_WEB_BASE_URL = "http://dev-sb-sp.test.web.example/";
					URLConfig.SP_WEB_BASE_SSL_URL = "https://dev-sb-sp.test.web.example/";

					URLConfig.PF_API_DOMAIN = "sbdev.sp.platform.example";
					URLConfig.PF_API_DOMAIN_SSL_URL_v203 = "http://" + URLConfig.PF_API_DOMAIN + "/social/api/jsonrpc/v2.03";
					
					URLConfig.ANALYTICS_URL = "https://dev-sb-event-api-dev6316.sp.test.web.example";
					break;
				}
			default:
				// Reached for any server type without a case, before any address is assigned; the
				// message names the type by its enum name.
				throw new Exception("" + type + " is not implemented yet.");
			}			
		}
		
		#endregion
	}	
}
