/*
 * Wraps a native alert dialog as a Unity component whose visibility feeds the back-key stack in
 * ViewLayerManager. GetAlertDialogObj creates a fresh GameObject, attaches the component and names
 * it through setInitParam. HandleOnAlertAppear and HandleOnAlertDismiss take a message string,
 * update Visible and then raise OnAlertAppear or OnAlertDismiss; the dismiss message is passed
 * through to listeners.
 */
using UnityEngine;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Bridge.Handler;
using Ixdalor.Core.Base.Util;

namespace  Ixdalor.Core.Base.Bridge {
  public class AlertDialogObj : ViewObj {

    public delegate void AppearAlertDelegate();
    private AppearAlertDelegate appearAlertDel;

    public event AppearAlertDelegate OnAlertAppear
    {
      add{
        appearAlertDel += value;
      }

      remove{
        appearAlertDel -= value;
      }
    }

    public delegate void DismissAlertDelegate(string message);
    private DismissAlertDelegate dismissAlertDel;
    
    public event DismissAlertDelegate OnAlertDismiss
    {
      add {
        dismissAlertDel += value;
      }
      
      remove {
        dismissAlertDel -= value;
      }
    }

    // =====================

    public static AlertDialogObj GetAlertDialogObj(string commandName, string gameObjName) {
      AlertDialogObj obj = new GameObject().AddComponent<AlertDialogObj>();
      obj.gameObjName = gameObjName;
      // setInitParam renames the GameObject to the base name plus the hash code and overwrites
      // gameObjName with that result.
      obj.setInitParam(commandName, gameObjName);
      return obj;
    }
    // =====================
    public void HandleOnAlertAppear (string message) {
      // Visible is set before listeners run, so the view is already registered with
      // ViewLayerManager when they are called.
      Visible = true;

      if(MLog.isVerboseLogEnabled ()){
        MLog.vf ("HandleOnAlertDismiss:message={0}", message);
      }

      if (appearAlertDel != null) {
        appearAlertDel();
      }
    }
    // =====================

    public void HandleOnAlertDismiss(string message) {
      Visible = false;

      if(MLog.isVerboseLogEnabled ()){
        MLog.vf ("HandleOnAlertDismiss:message={0}", message);
      }

      if (dismissAlertDel != null) {
        dismissAlertDel(message);
      }
    }
  }
}
