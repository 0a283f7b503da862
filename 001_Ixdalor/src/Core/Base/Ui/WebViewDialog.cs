/*
 * Specializes WebView as a dialog. By default it is a modal window on a background of #99000000 in
 * the base class's ARGB format, which is semi-transparent black. It adds the isModalWindow flag to
 * every command's common parameters and forwards the bridge object's dismiss and back-press events
 * as its own.
 */
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using UnityEngine;

namespace Ixdalor.Core.Base.Ui
{
    /// <summary>
    /// WebView Dialog
    /// </summary>
    public class WebViewDialog : WebView
    {
        public delegate void BackPressedDelegate( WebViewDialog webView );
        public delegate void DismissDelegate( WebViewDialog webView );

        /// <summary>
        /// ModalWindow and the background color are set after the base constructor has created the
        /// bridge object; they are sent with the next LoadUrl or SetVisible.
        /// </summary>
        public WebViewDialog( string gameObjName = "WebViewDialog" ) : base ( gameObjName )
        {
            this.ModalWindow = true;
            this.SetLayoutBackgroundColor( "#99000000" );
        }

        public event BackPressedDelegate OnBackPressed;
        public event DismissDelegate OnDismiss;

        public bool ModalWindow { get; set; }

        /// <summary>
        /// Dismiss (WebViewDialogの非表示)
        /// </summary>
        public void Dismiss ()
        {
            // Listeners are told before the view is hidden.
            if ( this.OnDismiss != null ) {
                this.OnDismiss( this );
            }
            SetVisible( false );
        }

        /// <summary>
        /// WebView Event登録
        /// </summary>
        /// <param name="viewObj">Runtime playerのイベントのハンドリング用Objectが渡される</param>
        protected override void setEventHandler( WebViewObj viewObj )
        {
            // Base events are hooked first, then the dismiss and back-press events.
            base.setEventHandler( viewObj );

            viewObj.OnDismiss += () => {
                if ( OnDismiss != null ) {
                    this.OnDismiss( this );
                }
            };
            viewObj.OnBackPressed += () => {
                if ( OnBackPressed != null ) {
                    this.OnBackPressed( this );
                }
            };
        }

        protected override void AddCommonParam( Command cmd )
        {
            base.AddCommonParam( cmd );
            cmd.AddParam ( Name.isModalWindow, ModalWindow );
        }
    }
}
