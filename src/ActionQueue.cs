/*
 * Collects actions queued from any thread under a lock and runs them later, in one batch, each
 * time Flush is called.
 */
using System.Collections.Generic;
using System;

public class ActionQueue 
{
    
    private object actionQueueLock = new object ();
    private List<Action> mActionQueue = new List<Action>();

    public ActionQueue()
    {

    }

    public void QueueAction(Action action)
    {
        lock (actionQueueLock)
        {
            mActionQueue.Add(action);
        }
    }

    public void Flush() {
        if (this.mActionQueue.Count > 0) {
            Action[] copyQueue = null;
            lock (actionQueueLock)
            {
                // The queue is copied and cleared under the lock so the actions can run outside
                // it; an action that queues another one waits for the next Flush.
                copyQueue = this.mActionQueue.ToArray();
                this.mActionQueue.Clear();
            }
            if (copyQueue != null)
            {
                foreach (Action action in copyQueue)
                {
                    action();
                }
            }
        }
    }
}
