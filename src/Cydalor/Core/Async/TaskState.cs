/*
 * States of an asynchronous task; Pending is zero, the default value.
 */
namespace Cydalor.Core.Async {

    public enum TaskState {
		Pending = 0,
		Succeeded,
		Failed
	}

}
