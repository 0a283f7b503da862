/*
 * EventArgs holding one settable Message string, created empty.
 */
using UnityEngine;
using System;

namespace Ixdalor.Core.Base.Common {
  public class MessageEventArgs : EventArgs {
    public string Message { get; set; }

    public MessageEventArgs() {
    }
  }
}
