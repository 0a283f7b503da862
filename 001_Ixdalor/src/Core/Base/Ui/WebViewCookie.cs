/*
 * Sets cookies for web views in one static call. It builds a cookie command holding the base URL,
 * the cookie domain and the name-value map, then executes it with the SetCookies method, without
 * needing any WebView instance.
 */
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Util;
using System.Collections.Generic;

namespace Ixdalor.Core.Base.Ui
{
	public class WebViewCookie
    {
		/// <summary>
		/// WebViewにCookieをセット
		/// </summary>
		/// <param name="baseUrl"> WebViewのURL</param>
		/// <param name="cookieDomain">セットするCookieのdomain</param>
		/// <param name="param">セットするCookieのパラメータ</param>
		public static void SetCookies(string baseUrl, string cookieDomain, Dictionary<string,string> param)
		{
			var cmd = new Command(Name.CmdCookie);
			{
				cmd.AddParam(Name.baseUrl, baseUrl);
				cmd.AddParam(Name.cookieDomain, cookieDomain);
				cmd.AddParam(Name.cookies, param);

			}
			cmd.Execute(Name.SetCookies);
		}
    }
}
