/*
 * Controls a native web view from Unity through a WebViewObj bridge object; each operation sends a
 * command whose callMethod names the native action. Layout settings (size, margins, gravity,
 * background color) are only stored by their setters. They are sent with the next LoadUrl or
 * SetVisible through AddCommonParam, so they take effect on those calls. Events from the bridge
 * object are forwarded with this instance as sender, and finished page loads are counted so
 * CanBack can answer false without a native call. Subclasses extend the parameters and events by
 * overriding AddCommonParam and setEventHandler.
 */
using System;
using System.Collections.Generic;
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using UnityEngine;

namespace Ixdalor.Core.Base.Ui
{
	public class WebView
    {
        public delegate void PageStartedDelegate(WebView webView, Uri uri);
        public delegate void PageFinishedDelegate(WebView webView, Uri uri);
        public delegate void ShouldOverrideUrlDelegate(WebView webView, Uri uri);
        public delegate void ReceivedErrorDelegate(WebView webView, int errorCode, string description, Uri failingUrl);

        public WebViewObj viewObj = null;
        public string loadUrl;
        /// <summary>
        /// Number of finished page loads since creation or the last Destroy; CanBack needs at least
        /// 2.
        /// </summary>
        private int pageCount = 0;

        protected string gameObjName;
        protected Dictionary<string, int> margins;
        /// <summary>
        /// Sent unchanged with every command that carries the common parameters.
        /// </summary>
        protected int gravity = 17;
        protected Dictionary<string, int> size;
        protected string layoutBackgroundColor;

        /// <summary>
        /// The constructor calls the virtual CreateGameObj, so subclass overrides of it and of
        /// setEventHandler run before the subclass constructor body.
        /// </summary>
        public WebView( string gameObjName = "WebView")
        {
            CreateGameObj( gameObjName );
        }

        public event PageFinishedDelegate OnPageStarted;
        public event ShouldOverrideUrlDelegate OnShouldOverrideUrl;
        public event PageFinishedDelegate OnPageFinished;
        public event ReceivedErrorDelegate OnReceivedError;

        ~WebView ()
        {
            // Only logs the object name when the instance is collected.
            MLog.d ( "WebView Descriptor: gameObjName=" + gameObjName );
        }

        /// <summary>
        /// WebView EventHandler用Unityオブジェクトを生成する
        /// </summary>
        /// <param name="gameObjName">Game object name.</param>
        protected virtual void CreateGameObj( string gameObjName )
        {
            this.gameObjName = gameObjName;

            // Gets the bridge object for the web view command under this name, then hooks its
            // events.
            viewObj = WebViewObj.GetWebViewObj( Name.CmdWebView ,gameObjName );
            setEventHandler( viewObj );
        }

        public bool StartVisible { get; set; }
        public bool ShowSpinner { get; set; }

        /// <summary>
        /// OSWebViewのサイズの設定
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetSize(int width, int height)
        {
            // Replaces the stored size; nothing is sent until the next LoadUrl or SetVisible.
            var dic = new Dictionary<string, int> {
                { Name.width, width },
                { Name.height, height }
            };
            this.size = dic;
        }

        /// <summary>
        /// OSWebViewのマージンの設定(上下左右の余白)
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="right">Right.</param>
        /// <param name="bottom">Bottom.</param>
        public void SetMargins(int left, int top, int right, int bottom)
        {
            var dic = new Dictionary<string, int> {
                { Name.left, left },
                { Name.top, top },
                { Name.right, right },
                { Name.bottom, bottom }
            };
            this.margins = dic;
        }

        /// <summary>
        /// OSWebViewの位置の設定
        /// </summary>
        /// <param name="gravity">Gravity.</param>
        public void SetGravity(int gravity)
        {
            // Stored only; it is sent with the next command that adds the common parameters.
            this.gravity = gravity;
        }

        /// <summary>
        /// レイアウトの背景色の設定(ARGBの順)
        /// #FF666666といったかたち
        /// </summary>
        /// <param name="rgba">Rgba.</param>
        public void SetLayoutBackgroundColor(string rgba)
        {
            this.layoutBackgroundColor = rgba;
        }

        /// <summary>
        /// URLのロード
        /// </summary>
        /// <param name="loadUrl">Load URL</param>
        /// <param name="startVisible">Start visible</param>
        /// <param name="showSpinner">Show spinner</param>
        public void LoadUrl( string loadUrl, bool startVisible=true, bool showSpinner=true )
        {
            // Stored so that later SetVisible calls send the same startVisible and showSpinner
            // through AddCommonParam.
            this.StartVisible = startVisible;
            this.ShowSpinner = showSpinner;

            // A null or empty URL loads about:blank.
            this.loadUrl = (!String.IsNullOrEmpty(loadUrl)) ? loadUrl : "about:blank";

            // Local visibility is set before the command is sent, so IsVisible reflects the
            // request immediately.
            viewObj.Visible = startVisible;
            viewObj.ExecuteCommand(
                (cmd) => {
                    cmd.AddParam(Name.callMethod, Name.LoadUrl);
                    cmd.AddParam(Name.url, this.loadUrl);
                    cmd.AddParam(Name.startVisible, startVisible);
                    cmd.AddParam(Name.showSpinner, showSpinner);
                    AddCommonParam(cmd);

                    // In the Unity editor this runs in place of the native call: it shows the view
                    // and sends HandleOnPageFinished with the URL to the bridge object.
                    cmd.ExecuteInEditor = (jsonString) => {
						viewObj.Visible = true;
						viewObj.SendBridgeObj( "HandleOnPageFinished", loadUrl );

                        return Command.DEFAULT_SUCCESS;
                    };
                }
            );
        }

        /// <summary>
        /// OSWebViewの表示/非表示の設定
        /// </summary>
        /// <param name="visible">If set to <c>true</c> visible.</param>
        public void SetVisible(bool visible = true)
        {
            // Also resends the common parameters, so stored layout changes apply here too.
            viewObj.Visible = visible;
            viewObj.ExecuteCommand(
                cmd => {
                    cmd.AddParam(Name.callMethod, Name.SetVisible);
                    cmd.AddParam(Name.visible, visible);
                    AddCommonParam(cmd);
                }
            );
        }

        /// <summary>
        /// OSWebViewのパラメータをコマンドに追加
        /// </summary>
        /// <param name="cmd">Cmd.</param>
        protected virtual void AddCommonParam( Command cmd )
        {
            // Margins, size and background color are sent only once they have been set; gravity,
            // startVisible and showSpinner are always sent.
            if ( this.margins != null ) {
                cmd.AddParam( Name.margins, this.margins );
            }
            if ( this.size != null ) {
                cmd.AddParam( Name.size, this.size );
            }
            if ( !String.IsNullOrEmpty( layoutBackgroundColor )) {
                cmd.AddParam( Name.layoutBackgroundColor, layoutBackgroundColor );
            }
            cmd.AddParam( Name.gravity, gravity );
            cmd.AddParam( Name.startVisible, StartVisible );
            cmd.AddParam( Name.showSpinner, ShowSpinner );
        }

        public bool IsVisible()
        {
            return viewObj.Visible;
        }

        public void Reload()
        {
            // Does nothing while the view is hidden.
            if ( IsVisible() ) {
                viewObj.ExecuteCommand(
                    cmd => {
                        cmd.AddParam(Name.callMethod, Name.Reload);
                    }
                );
            }
        }

        /// <summary>
        /// Returns false without a native call when the view is hidden or fewer than two pages have
        /// finished loading. Otherwise it asks the native view synchronously on its UI thread and
        /// compares the returned value with Name.trueString.
        /// </summary>
        public bool CanBack()
        {
            if ( !IsVisible() ) return false;
            if ( pageCount <= 1 ) return false;
            CommandResult result = viewObj.ExecuteCommand(
                cmd => {
                cmd.AddParam(Name.callMethod, Name.CanBack);
                cmd.AddParam(Name.isSyncUiThread, Name.trueString);
                }
            );

            return Name.trueString == result.retValue;
        }

        public void GoBack()
        {
            viewObj.ExecuteCommand(
                cmd => {
                    cmd.AddParam(Name.callMethod, Name.GoBack);
                }
            );
        }

        public void GoForward()
        {
            viewObj.ExecuteCommand(
                cmd => {
                    cmd.AddParam(Name.callMethod, Name.GoForward);
                }
            );
        }

        public void OnPause ()
        {
            // Sent only on Android; other platforms do nothing here.
            if( Runtime.IsAndroid() ) {
                viewObj.ExecuteCommand(
                    cmd => {
                        cmd.AddParam(Name.callMethod, Name.OnPause);
                    }
                );
            }
        }

        public void OnResume ()
        {
            if( Runtime.IsAndroid() ) {
                viewObj.ExecuteCommand(
                    cmd => {
                        cmd.AddParam(Name.callMethod, Name.OnResume);
                    }
                );
            }
        }

        /// <summary>
        /// OSWebViewの破棄
        /// </summary>
        public void Destroy ()
        {
            // Local state is reset first, so IsVisible and CanBack report false afterwards.
            viewObj.Visible = false;
            pageCount = 0;
            viewObj.DestroyView();
        }

        /// <summary>
        /// WebView Event登録
        /// </summary>
        /// <param name="viewObj">Runtime playerのイベントのハンドリング用Objectが渡される</param>
        protected virtual void setEventHandler( WebViewObj viewObj )
        {
            // Each bridge event is re-raised with this instance as sender, and only when a handler
            // is attached.
            viewObj.OnPageStarted += (uri) => {
                if ( this.OnPageStarted != null ) {
                    this.OnPageStarted( this, uri );
                }
            };

            viewObj.OnShouldOverrideUrl += (uri) => {
                if ( this.OnShouldOverrideUrl != null ) {
                    this.OnShouldOverrideUrl( this, uri );
                }
            };

            viewObj.OnPageFinished += ( uri ) => {
                // Counted before the handler runs, so a handler calling CanBack already sees the
                // new page.
                pageCount++;
                if ( this.OnPageFinished != null ) {
                    this.OnPageFinished( this, uri );
                }
            };

            viewObj.OnReceivedError += ( errorCode, description, uri ) => {
                if ( this.OnReceivedError != null ) {
                    this.OnReceivedError( this, errorCode, description, uri );
                }
            };
        }
    }
}
