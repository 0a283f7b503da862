/*
 * Base component for native-backed views. setInitParam fixes the command key and a per-instance
 * GameObject name. ExecuteCommand builds a Command tagged with that name and isUiThread, lets the
 * caller add parameters and runs it. Visible keeps ViewLayerManager in step, Update polls the
 * Android back key, and lifecycle hooks send Redraw on resume and Destroy when the GameObject goes
 * away.
 */
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Bridge.Handler;
using Ixdalor.Core.Base.Util;
using UnityEngine;
using System;

namespace Ixdalor.Core.Base.Bridge {
  public abstract class ViewObj : MonoBehaviour {
    #region BackPressedDelegate
    public delegate void BackPressedDelegate();
    private BackPressedDelegate backpressedDel;

    public event BackPressedDelegate OnBackPressed
    {
      add
      {
        backpressedDel += value;
      }
      
      remove
      {
        backpressedDel -= value;
      }
    }
    #endregion
    
    private bool visible = false;
    
    /// <summary>
    /// True only when this view is marked visible and is last on the stack: after views A then B
    /// are shown, A reports false until B is removed.
    /// </summary>
    public bool Visible
    {
      get { 
        string frontView = ViewLayerManager.GetFrontViewObjName();
        if (visible && gameObjName == frontView)
        {
          return true;
        }
        return false;
      }
      set{
        visible = value;
        if(visible){
          ViewLayerManager.RegisterView(this.name);
        }else{
          ViewLayerManager.RemoveView(this.name);
        }
      }
    }

    protected string gameObjName;
    protected CommandResult cmdResult;
    protected string commandKey;
    /// <summary>
    /// Static, so it is shared by every view: when several views run Update in one frame, only the
    /// first handles the Escape press on the polling path.
    /// </summary>
    private static int lastBackPressFrame = -1;


    public static bool checkBackPress(){
      if(Runtime.IsAndroid()){
        // Event.current is set during GUI event processing, where the key event is consumed with
        // Use; when it is null, the frame check stops a second dispatch in the same frame.
        Event e = Event.current;
        if (e != null) {
          if (e.type == EventType.KeyDown) {
            if (Input.GetKey(KeyCode.Escape)) {
              ViewLayerManager.HandleOnBackPressed();
              e.Use();
              return true;
            }
          }
        } else if (Input.GetKeyDown(KeyCode.Escape) && lastBackPressFrame != Time.frameCount) {
          lastBackPressFrame = Time.frameCount;
          ViewLayerManager.HandleOnBackPressed();
          return true;
        }
      }
      
      return false;
    }
    
    public CommandResult ExecuteCommand(Action<Command> setCommandAction) {
      Command command = getCommand();
      if (setCommandAction != null) {
        setCommandAction(command);
      }  

      cmdResult = command.Execute();
      return  cmdResult; 
    }

    // =====================
    protected ViewObj() {
    }

    void Update() {
      if(checkBackPress()){
        return;
      }
    }

    void OnApplicationPause(bool pauseStatus){
      if(!pauseStatus && Runtime.IsAndroid()){
        ExecuteCommand((cmd) => {
          cmd.AddParam(Name.callMethod, Name.Redraw);
        });
      }
    }
    
    public Command getCommand() {
      Command cmd = new Command (commandKey);
      cmd.callerGameObjName = this.name;
      cmd.AddParam (Name.isUiThread, Name.trueString);
      return cmd;
    }

    protected void setInitParam(string commandKey, string gameObjName) {
      this.commandKey = commandKey;
      //Add HashCode to View object name.
      this.name = gameObjName + this.GetHashCode();
      this.gameObjName = this.name;
      MLog.d ("Bridge Obj Created :" + this.name);
    }
    
    public void SendBridgeObj(string message) {
      SendBridgeObj(message, string.Empty);
    }

    public void SendBridgeObj(string message, string args) {      
      GameObject.Find(this.name).SendMessage(message, args);
    }

    #region ActivityLifecycle
    public void DontDestroyOnLoad() {
      DontDestroyOnLoad(this.gameObject);
      MLog.d ("set DontDestroyOnLoad " + gameObject.name);
    }
    #endregion

    public void DestroyView() {
      if (this.gameObject == null) {
        MLog.d ("DestroyView: GameObj null");
        return;
      }
      
      MLog.d ("DestroyView: GameObj=" + gameObjName);
      // Destroy takes effect at the end of the frame; OnDestroy then clears Visible again and
      // sends the native Destroy command.
      Destroy (this.gameObject);
      Visible = false;
    }

    void OnDestroy() {
      MLog.d ("ViewObj OnDestroy: gameObjName=" + gameObjName);
      Visible = false;
      
      this.ExecuteCommand((cmd) => {
        cmd.AddParam(Name.callMethod, Name.Destroy);
      });
    }

    public void OnBackKeyPressed()
    {
      if (backpressedDel != null)
      {
        backpressedDel();
      }
    }

    ~ViewObj() {
      MLog.d ("ViewObj Descriptor: gameObjName=" + gameObjName);
    }
  }
}
