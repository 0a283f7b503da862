/*
 * Recognizes URIs with the ngcore scheme and dispatches them to caller-supplied handlers keyed by
 * path. Dispose reads the command from the URI's local path and its arguments from the fragment,
 * parsed as a query string, then runs the matching handler if there is one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Ixdalor.Core.Base.Net;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Common;


namespace Ixdalor.Core.SDK
{
    // NG コマンド.
    class NgCommand
    {
        // const//
        // コマンド.
        public const string promotion_did_finish_loading_ngcmd = "/promotion_did_finish_loading";
        public const string dismiss_window_ngcmd = "/dismiss_window";		// ダッシュボードコマンド.
        public const string out_ngcmd = "/out";					// ブラウザへ
        public const string open_dashboard_ngcmd = "/open_dashboard";	// ダッシュボードコマンド.

        public const string ngcore = "ngcore";
        public NgCommand()
        {



        }

        /// <summary>
        /// NG コマンドのチェック.
        /// </summary>
        public static bool isNgCoreCmd(Uri uri)
        {
            if (uri == null)
            {
                return false;
            }

            return (NgCommand.ngcore == uri.Scheme);
        }

        ///ゲームの起動中にクエリーが入ってきた時に、ハンドリングする　NG
        public static void Dispose(Uri uri, Dictionary<string, System.Action<Dictionary<string, string>>> handleActions = null)
        {
            if (uri == null)
            {
                return;
            }
            // Input.
            Dictionary<string, string> queryValues = HttpUtils.ParseQuery(uri.Fragment.TrimStart(new char[] { '#' }));

            // Handle commands.
            string ngcmd = uri.LocalPath;
            System.Action<Dictionary<string, string>> Action;
            // Paths with no handler, or a null handler map, are ignored without logging.
            if (handleActions != null && handleActions.TryGetValue(ngcmd, out Action))
            {
                Action(queryValues);
                return;
            }
        }
    }
}
