using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;

public class DoOnMainThread : MonoBehaviour
{
    /// <summary>
    /// Filled from websocket callbacks and drained in Update, so anything that touches Unity
    /// objects from a socket thread must go through here.
    /// </summary>
    public static readonly ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();

    public virtual void Update()
    {
        // Dispatch stuff to main thread
        Action action;
        while (ExecuteOnMainThread.TryDequeue(out action))
        {
            // Actions queued while draining are run in the same frame, because the loop tries
            // the queue again each pass.
            action.Invoke();
        }
    }
}
