using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoOnMainThread : MonoBehaviour
{
    /// <summary>
    /// Filled from websocket callbacks and drained in Update, so anything that touches Unity
    /// objects from a socket thread must go through here.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    public virtual void Update()
    {
        // Dispatch stuff to main thread
        while (ExecuteOnMainThread.Count > 0)
        {
            // Actions queued while draining are run in the same frame, because the loop checks
            // Count again each pass.
            ExecuteOnMainThread.Dequeue().Invoke();
        }
    }
}
