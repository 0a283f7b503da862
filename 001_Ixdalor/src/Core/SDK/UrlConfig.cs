using System;

namespace Ixdalor.Core.SDK
{
	
	
	/// <summary>
	/// Static endpoint table. Every property stays null until initialize runs, and each later call
	/// overwrites all of them.
	/// </summary>
	internal class URLConfig
	{
		
		#region Static field
			
		public static String SP_WEB_BASE_DOMAIN { get; private set; }
		
		public static String SP_WEB_BASE_URL { get; private set; }
		
		public static String SP_WEB_BASE_SSL_URL { get; private set; }
				
		public static String PF_API_DOMAIN { get; private set; }
		
		public static String PF_API_DOMAIN_SSL_URL_v203 { get; private set; }
		
		public static String ANALYTICS_URL { get; private set; }
		#endregion

		#region Method
		public static void initialize(ServerConfig.ServerType serverType, int region = 1)
		{			
			// Only region 1 is handled. Any other region leaves the current values as they were.
			switch(region){
			case 1:
				SetURLJP(serverType);
				break;
			}
		}
		
		
		/// <summary>
		/// Every listed server type sets all six properties. An unlisted type throws rather than
		/// leaving a partial set.
		/// </summary>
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
					// Unlike production and sandbox, this URL is plain http with no ssl. prefix.
					// The same holds for dev_service and dev_sandbox.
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
				throw new Exception("" + type + " is not implemented yet.");
			}			
		}
		
		#endregion
	}	
}
