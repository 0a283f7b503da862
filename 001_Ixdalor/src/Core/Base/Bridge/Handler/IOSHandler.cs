/*
 * Returns an empty string for each command without calling native code.
 */
using UnityEngine;

namespace Ixdalor.Core.Base.Bridge.Handler {
  internal class IOSHandler{
    public static string Invoke(Command cmd) {
      return string.Empty;
    }   
  }
}
