using System.Diagnostics;
using UnityEngine;

public class NativeBridge : MonoBehaviour
{
    public static void Trace(string log)
    {
        // Every trace is sent as an error with the "obvato: " prefix, so it shows up in error-level
        // logs as well.
        UnityEngine.Debug.LogError("obvato: " + log);
    }

    /// <summary>
    /// Called by name from the native side, so the method names must not change.
    /// </summary>
    public void ReceiveTest(string message)
    {
        Trace("type: NativeBridge.ReceiveTest." + "message: " + message);

    }

    public void Receive(string message)
    {
        Trace("type: NativeBridge.Receive." + "message: " + message);
    }
    public static void CheckNotifications()
    {

    }

}
