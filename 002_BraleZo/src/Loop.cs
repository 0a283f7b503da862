/*
 * Calls OnUpdate about 30 times a second from a coroutine started in Start, independent of the
 * frame rate, until the component is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Loop : MonoBehaviour {

    public Action OnUpdate;
    private float frame = 30;

    void Start ()
    {
        StartCoroutine("LoopAction");
    }

    IEnumerator LoopAction()
    {
        while (true) {
            // At frame 30 each wait is 1/30, about 0.033 seconds; the callback is read on each
            // tick, so it can be swapped or cleared at any time.
            yield return new WaitForSeconds(1f / frame);
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }
    }

    public void Dispose(){
        // Destroys only this component, which also ends its coroutine; the GameObject remains.
        Destroy (this);
    }
}
