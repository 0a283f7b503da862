/*
 * Routes a Command to the iOS, Android or editor handler by runtime and wraps the outcome in a
 * CommandResult. The device routes set retCode 0 when they return. Any exception is logged and
 * turned into retCode 9 with the exception text as retValue, so callers get a result instead of a
 * throw.
 */
using UnityEngine;
using System;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.Base.Bridge.Handler{
  public class CommandHandler {
    public static CommandResult Execute(Command cmd) {
      if (MLog.isVerboseLogEnabled()) {
        MLog.vf("Command.Execute {0} json={1}", cmd.commandKey, cmd.toJSONString());
      }

      CommandResult result = new CommandResult();

      try {
        if(Runtime.IsIOS() ){
          result.retCode = 0;
          result.retValue = IOSHandler.Invoke(cmd);
        }
        else if (Runtime.IsAndroid()) {
          result.retCode = 0;
          result.retValue = AndroidHandler.Invoke(cmd);
        }
        else {
          result = EditorHandler.Invoke(cmd);
        }
      }
      catch (Exception ex) {
        MLog.ex(ex);
        result.retCode = 9;
        result.retValue = ex.ToString();
      }

      if (!string.IsNullOrEmpty(result.retValue)) {
        MLog.v("Command end  returnValue=" + result.retValue);
      }

      return result;
    }
  }
}
