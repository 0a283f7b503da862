/*
 * Carries one bridge call: a command key, a parameter map and the calling GameObject's name.
 * toJSONString packs these into one JSON object. Execute hands the command to CommandHandler,
 * which picks the platform route; Execute(callMethod) first stores the method name as a parameter.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Bridge.Handler;

namespace Ixdalor.Core.Base.Bridge {
  public class Command {
    /// <summary>
    /// The same instance is returned for every editor command without an ExecuteInEditor callback,
    /// so a change to its fields is seen by all later callers.
    /// </summary>
    public static CommandResult DEFAULT_SUCCESS = new CommandResult();

    public string commandKey = string.Empty;
    public Dictionary<string, object> param = new Dictionary<string, object>();
    public string callerGameObjName = string.Empty;

    public Func<string, CommandResult> ExecuteInEditor;

    public Command (string commandKey) {
      this.commandKey = commandKey;
    }

    public void AddParam(string key, object value) {
      //Add param override logic.  It is passed from client one more time.
      if (param.ContainsKey(key)) {
        param.Remove(key);
      }
      
      param.Add(key, value);
    }

    public string toJSONString() {
      Dictionary<string, object> dic = new Dictionary<string, object>();
      // The caller name is left out when empty, and parameters nest as one object under jsonparam,
      // e.g. {"commandKey":"CmdWebView","jsonparam":{"isUiThread":"true"}}.
      dic.Add(Name.commandKey, commandKey);
      if (!string.IsNullOrEmpty(callerGameObjName)) {
        dic.Add(Name.callerGameObjName, callerGameObjName);
      }
      if (param != null) {
        dic.Add(Name.jsonparam, param);
      }
      
      return JSONUtil.Serialize(dic);
    }
    
    public CommandResult Execute() {
      return Execute(null);
    }
    
    public CommandResult Execute(string callMethod) {
      if(!string.IsNullOrEmpty(callMethod)){

        AddParam(Name.callMethod, callMethod);
      }
      return CommandHandler.Execute (this);
    }
  }

  public class CommandResult {
    public int retCode = 0;
    public string retValue;
  }
}
