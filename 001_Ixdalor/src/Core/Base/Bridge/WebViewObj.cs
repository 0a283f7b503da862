/*
 * Turns native web view callbacks, which arrive as single strings, into typed .NET events. The
 * page-start, override and finish handlers parse the string into a Uri. The error handler reads
 * errorCode, description and failingUrl from a JSON string. The dismiss handler raises OnDismiss
 * and takes the view off the back-key stack. Each handler parses only when a listener is attached,
 * and each event keeps a private delegate behind explicit add and remove accessors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Bridge.Handler;
using Ixdalor.Core.Base.Util;

namespace Ixdalor.Core.Base.Bridge{
  public class WebViewObj : ViewObj{
    #region PageStartedDelegate
    public delegate void PageStartedDelegate(Uri uri);
    private PageStartedDelegate pageStartedDel;

    public event PageStartedDelegate OnPageStarted
    {
      add
      {
        pageStartedDel += value;
      }
      
      remove
      {
        pageStartedDel -= value;
      }
    }
    #endregion
    
    #region ShouldOverrideUrlDelegate
    public delegate void ShouldOverrideUrlDelegate(Uri uri);
    private ShouldOverrideUrlDelegate shouldOverrideUrlDel;

    public event ShouldOverrideUrlDelegate OnShouldOverrideUrl
    {
      add
      {
        shouldOverrideUrlDel += value;
      }
      
      remove
      {
        shouldOverrideUrlDel -= value;
      }
    }
    #endregion
    
    #region PageFinishedDelegate
    public delegate void PageFinishedDelegate(Uri uri);
    private PageFinishedDelegate pageFinishedDel;

    public event PageFinishedDelegate OnPageFinished
    {
      add
      {
        pageFinishedDel += value;
      }
      
      remove
      {
        pageFinishedDel -= value;
      }
    }
    #endregion
    
    #region ReceivedErrorDelegate
    public delegate void ReceivedErrorDelegate(int errorCode, string description, Uri uri);
    private ReceivedErrorDelegate receviedErrorDel;

    public event ReceivedErrorDelegate OnReceivedError
    {
      add
      {
        receviedErrorDel += value;
      }
      
      remove
      {
        receviedErrorDel -= value;
      }
    }
    #endregion
    
    #region DismissDelegate
    public delegate void DismissDelegate();
    private DismissDelegate dismissDel;

    public event DismissDelegate OnDismiss
    {
      add
      {
        dismissDel += value;
      }
      
      remove
      {
        dismissDel -= value;
      }
    }
    #endregion
    
    /// <summary>
    /// Creates a new GameObject holding only this component and gives it a per-instance name
    /// through setInitParam; the caller receives the component, not the GameObject.
    /// </summary>
    public static WebViewObj GetWebViewObj(string commandName, string gameObjName) {
      WebViewObj obj = new GameObject().AddComponent<WebViewObj>();
      obj.setInitParam(commandName, gameObjName);
      
      return obj;
    }
    //=====================

    public void HandleOnPageStarted (string message){
      if(MLog.isVerboseLogEnabled()){
        MLog.vf ("HandlePageStarted:message={0}", message);
      }

      if (pageStartedDel != null) {
        // new Uri(string) needs an absolute URI and throws UriFormatException for a relative or
        // malformed one, which escapes this handler.
        Uri uri = new Uri (message);
        pageStartedDel (uri);
      }
    }
    //=====================

    public void HandleOnShouldOverrideUrl (string message){
      if(MLog.isVerboseLogEnabled()){
        MLog.vf ("HandleOnShouldOverrideUrl:message={0}", message);
      }

      if (shouldOverrideUrlDel != null) {
        Uri uri = new Uri (message);
        shouldOverrideUrlDel (uri);
      }
    }
    //=====================

    public void HandleOnPageFinished (string message){
      if(MLog.isVerboseLogEnabled()){
        MLog.vf ("HandleOnPageFinished:message={0}", message);
      }

      if (pageFinishedDel != null) {
        Uri uri = new Uri (message);
        pageFinishedDel (uri);
      }
    }
    //=====================

    public void HandleOnReceivedError (string message){
      // The JSON is parsed only when a listener is attached, so malformed error data raises
      // nothing without one.
      if (receviedErrorDel != null) {
        Dictionary<string, object> dic = JSONUtil.Deserialize (message);
        int errorCode = DicUtil.GetInt (dic, StringConst.errorCode, 0);
        string description = DicUtil.GetStr (dic, StringConst.description, string.Empty);
        string failingUrl = DicUtil.GetStr (dic, StringConst.failingUrl, string.Empty);

        if(MLog.isDebugLogEnabled()){
          MLog.df ("HandleOnReceivedError:errorCode={0},description={1}, failingUrl={2}", errorCode.ToString (), description, failingUrl);
        }

        // An empty failingUrl gives a null Uri instead of a parse error, so listeners receive null
        // in that case.
        Uri uri = (!string.IsNullOrEmpty (failingUrl)) ? new Uri (failingUrl) : null;
        receviedErrorDel (errorCode, description, uri);
      }
    }

    //=====================

    public void HandleOnDismis (string message){
      if(MLog.isVerboseLogEnabled()){
        MLog.vf ("HandleOnDismis:");
      }
      
      // Visible is cleared with or without a listener, so a dismissed view leaves the back-key
      // stack.
      if (dismissDel != null) {
        dismissDel ();
      }
      Visible = false;
    }
  }
}
