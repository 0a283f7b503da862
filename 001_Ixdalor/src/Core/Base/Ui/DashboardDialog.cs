using System;
using System.Collections.Generic;

using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;
using UnityEngine;

namespace Ixdalor.Core.Base.Ui
{
    /// <summary>
    /// A web view dialog on the native dashboard view (CmdDashboardView), for the SDK's own pages:
    /// ad walls, the privacy policy and the pages that an ad opens.
    /// </summary>
    public class DashboardDialog : WebViewDialog
    {
        public delegate void LeaveApplicationDelegate(DashboardDialog dialog);

        /// <summary>
        /// Raised before a page's link is opened outside the app.
        /// </summary>
        public event LeaveApplicationDelegate OnLeaveApplication;

        public DashboardDialog(string gameObjName = "DashboardDialog") : base(gameObjName)
        {
        }

        protected override void CreateGameObj(string gameObjName)
        {
            this.gameObjName = gameObjName;

            viewObj = DashboardObj.GetDashboradObj(Name.CmdDashboardView, gameObjName);
            setEventHandler(viewObj);
        }

        /// <summary>
        /// The back key walks the page history and then closes the dialog; the page's commands
        /// close it (/dismiss_window) or open a link outside the app (/out, or sdk_out on
        /// /dismiss_window).
        /// </summary>
        public void SetDefaultEventHandler()
        {
            this.OnBackPressed += delegate(WebViewDialog dialog) {
                if (dialog.CanBack())
                {
                    dialog.GoBack();
                }
                else
                {
                    dialog.Dismiss();
                }
            };
            this.OnShouldOverrideUrl += delegate(WebView view, Uri uri) {
                if (!NgCommand.isNgCoreCmd(uri))
                {
                    return;
                }
                Dictionary<string, Action<Dictionary<string, string>>> handleActions = new Dictionary<string, Action<Dictionary<string, string>>>();
                handleActions.Add(NgCommand.out_ngcmd, delegate(Dictionary<string, string> param) {
                    LeaveApplication(DicUtil.GetStr(param, "url", string.Empty));
                });
                handleActions.Add(NgCommand.dismiss_window_ngcmd, delegate(Dictionary<string, string> param) {
                    LeaveApplication(DicUtil.GetStr(param, "sdk_out", string.Empty));
                    Dismiss();
                });
                NgCommand.Dispose(uri, handleActions);
            };
        }

        private void LeaveApplication(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (this.OnLeaveApplication != null)
            {
                this.OnLeaveApplication(this);
            }
            Application.OpenURL(url);
        }
    }
}
