/*
 * Fallback route for the editor and PC player: any other runtime gets an exception. Otherwise the
 * command's ExecuteInEditor callback receives the command JSON, or the shared
 * Command.DEFAULT_SUCCESS is returned.
 */
using UnityEngine;
using Ixdalor.Core.Base.Util;
using System;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Bridge.Handler;

namespace Ixdalor.Core.Base.Bridge.Handler {
  internal class EditorHandler{
    public static CommandResult Invoke(Command cmd) {
      if (!Runtime.IsUnityEditorOrPCPlayer()) {
        throw new Exception("Illegal state exception in development.");
      }
      
      if (cmd.ExecuteInEditor != null) {
        return cmd.ExecuteInEditor(cmd.toJSONString());
      }

      return Command.DEFAULT_SUCCESS;
    }
  }
}
