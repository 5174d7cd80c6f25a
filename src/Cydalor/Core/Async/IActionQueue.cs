/*
 * Interface for queueing Action callbacks, with a Flush operation alongside.
 */
using System;

namespace Cydalor.Core.Async {

    public interface IActionQueue {

		void QueueAction(Action action);

		void Flush();

	}

}
