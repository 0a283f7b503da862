/*
 * Stores one callback and runs it when OnMarker is invoked; Listen replaces the callback and Reset
 * clears it.
 */
using System;
using UnityEngine;

public class AnimatorEventListener : MonoBehaviour
{
    private Action _callback;

    public void OnMarker()
    {
        Debug.Log("ok");
        if (_callback == null) return;
        _callback();
    }

    internal void Listen(Action callback)
    {
        _callback = callback;
    }

    internal void Reset()
    {
        _callback = null;
    }
}
