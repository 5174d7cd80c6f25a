/*
 * Mailbox for actions: any thread may call QueueAction, and the owner calls Flush to run what was
 * queued so far, in order.
 */
using System;
using System.Collections.Generic;

namespace Cydalor.Core.Async {

    public class ActionQueue : IActionQueue {

		object actionQueueLock = new object();
		List<Action> mActionQueue = new List<Action>();
		
		public ActionQueue () {}
		
		public void QueueAction(Action action) {
			lock (actionQueueLock) {
				mActionQueue.Add(action);
			}
		}
		
		public void Flush() {
			if (mActionQueue.Count > 0) {
				Action[] actions = null;
				// Snapshot and clear under the lock, then run the actions outside it. Work those
				// actions queue waits for the next Flush.
				lock (actionQueueLock) {
					actions = mActionQueue.ToArray();
					mActionQueue.Clear();
				}
				if (actions != null) {
					foreach (var action in actions) {
						action();
					}
				}
			}
		}
	
	}
    
}
