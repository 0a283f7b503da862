using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Ui.Mock;
using UnityEngine;

namespace Ixdalor.Core.Base.Ui
{
    /// <summary>
    /// A native alert with a title, a message and up to two buttons, built by chained setters and
    /// shown through the bridge (CmdAlertDialog). The native side reports the alert's appearing
    /// and the pressed button's label back to dialogObj; in the editor MockDialog does that.
    /// Each GetInstance is a new alert.
    /// </summary>
    public class AlertDialog
    {
        public delegate void AppearDelegate(AlertDialog dialog);
        public delegate void DismissDelegate(AlertDialog dialog, string message);

        public AlertDialogObj dialogObj;

        private string title = string.Empty;
        private string message = string.Empty;
        private string okLabel;
        private string cancelLabel;
        private AppearDelegate onAppear;
        private DismissDelegate onDismiss;

        private AlertDialog()
        {
            this.dialogObj = AlertDialogObj.GetAlertDialogObj(Name.CmdAlertDialog, "AlertDialog");
            this.dialogObj.OnAlertAppear += delegate() {
                if (this.onAppear != null)
                {
                    this.onAppear(this);
                }
            };
            // The label of the pressed button is passed on; the view goes once the alert is closed.
            this.dialogObj.OnAlertDismiss += delegate(string label) {
                if (this.onDismiss != null)
                {
                    this.onDismiss(this, label);
                }
                this.dialogObj.DestroyView();
            };
        }

        public static AlertDialog GetInstance()
        {
            return new AlertDialog();
        }

        public AlertDialog SetTitle(string title)
        {
            this.title = title;
            return this;
        }

        public AlertDialog SetMessage(string message)
        {
            this.message = message;
            return this;
        }

        public AlertDialog SetOkLabel(string okLabel)
        {
            this.okLabel = okLabel;
            return this;
        }

        /// <summary>
        /// Without a cancel label the alert has only the OK button.
        /// </summary>
        public AlertDialog SetCancelLabel(string cancelLabel)
        {
            this.cancelLabel = cancelLabel;
            return this;
        }

        public AlertDialog SetOnAppear(AppearDelegate onAppear)
        {
            this.onAppear = onAppear;
            return this;
        }

        public AlertDialog SetOnDismiss(DismissDelegate onDismiss)
        {
            this.onDismiss = onDismiss;
            return this;
        }

        public void ShowAlert()
        {
            this.dialogObj.ExecuteCommand(cmd => {
                cmd.AddParam(Name.callMethod, Name.ShowAlert);
                cmd.AddParam(Name.alertTitle, this.title ?? string.Empty);
                cmd.AddParam(Name.alertMessage, this.message ?? string.Empty);
                cmd.AddParam(Name.okLabel, this.okLabel ?? string.Empty);
                cmd.AddParam(Name.cancelLabel, this.cancelLabel ?? string.Empty);

                // In the editor no native alert exists: MockDialog draws it and reports the
                // pressed label back as the native side would.
                cmd.ExecuteInEditor = (jsonString) => {
                    string text = string.IsNullOrEmpty(this.title) ? this.message : this.title + "\n" + this.message;
                    MockDialog.ShowDialog(text, 400, 200, Color.white, this.dialogObj.HandleOnAlertDismiss, this.okLabel, this.cancelLabel);
                    this.dialogObj.HandleOnAlertAppear(string.Empty);
                    return Command.DEFAULT_SUCCESS;
                };
            });
        }
    }
}
