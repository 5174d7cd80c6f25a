using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Cydalor.Core.Async {

    public class Task : IEnumerable {
    
    	protected TaskState _taskState;
        protected Exception _failureException;
        protected Task _innerTask;
        protected List<Action> _continuations = new List<Action>();
        protected List<Action<Exception>> _failContinuations = new List<Action<Exception>>();
        protected List<Action> _finallyContinuations = new List<Action>();
    	
    	public Task () {
            State = TaskState.Pending;
        }
    	
    	public Task (Task innerTask) {
            _innerTask = innerTask;
            _innerTask.Then(() => {
                SucceedImpl();
            });
            _innerTask.OnFailed(err => {
                FailImpl(err);
            });
        }
        
        /*
         *  State and completion
         */
         
        public TaskState State {
            get { 
				return _taskState; 
			} protected set {
                _taskState = value; 
            }
        }

        public Exception Error {
            get { return _failureException; } protected set {
                _failureException = value;
            }
        }
        
        /*
         *  Factory methods
         */
        
        public static Task FromResult () {
            return FromResult<bool>(true);
        }
        
        public static Task<T> FromResult<T> (T result) {
            return new Task<T> {
                Result = result,
                State = TaskState.Succeeded
            };
        }
        
        public static Task FromError (Exception e) {
            return FromError<bool>(e);
        }

		public static Task<T> FromError<T> (Exception e) {
			return new Task<T> {
				State = TaskState.Failed,
				Error = e
			};
		}
        
        /* -------
         * TASKS (continuations on Task)
         * -------
         */
        
        // Execute the given action once this task has succeeded
        public Task Then (Action action) {
            // If we have already succeeded, run the provided action and return a success
            if (State == TaskState.Succeeded) {
                try {
                    action();
                    return FromResult();
                } catch (Exception e) {
                    return FromError(e);
                }
            }
            // Create a new task to continue with
            var task = new Task();
            _continuations.Add(() => {
                try {
                    action();
                    task.Succeed();
                } catch (Exception e) {
                    // Any failures of the passed in function will force the chained task to fail.
                    task.Fail(e);
                }
            });
            // Fail the chain if this task fails.
            OnFailed(e => {
                task.Fail(e);
            });
            return task;
        }

        public virtual Task<T> Then<T> (Func<T> func) {
            var newTask = new Task<T>();
            Then(() => {
                newTask.Succeed(func());
            }).OnFailed(newTask.Fail);
            return newTask;
        }

        // Executes and waits for the function returned by func before continuing
        public Task Then (Func<Task> func) {
            // If we have already succeeded, run the provided action and return a success
            if (State == TaskState.Succeeded) {
                try {
                    var task = func();
                    return task ?? FromResult();
                } catch (Exception e) {
                    return FromError(e);
                }
            }
            var newTask = new Task();
            _continuations.Add(() => {
                // Any failures of the passed in function will force the chained task to fail, otherwise, link them.
                try {
                    var task = func();
                    if (task != null) {
                        task.Then(() => {
                            newTask.Succeed();
                        });
                        task.OnFailed(err => {
                            newTask.Fail(err);
                        });
                    } else {
                        newTask.Succeed();
                    }
                } catch (Exception e) {
                    newTask.Fail(e);
                }
            });
            // Fail the chain if this task fails.
            OnFailed(e => {
                newTask.Fail(e);
            });
            return newTask;
        }

		public Task<T> Then<T> (Func<Task<T>> func) {
			// If we have already succeeded, run the provided action and return a success
			if (State == TaskState.Succeeded) {
				try {
					var task = func();
                    return task ?? FromResult<T>(default(T));
				} catch (Exception e) {
					return FromError<T>(e);
				}
			}
			var newTask = new Task<T>();
			_continuations.Add(() => {
				// Any failures of the passed in function will force the chained task to fail, otherwise, link them.
				try {
					var task = func();
				    if (task != null) {
				        task.Then(result => {
				            newTask.Succeed(result);
				        });
				        task.OnFailed(err => {
				            newTask.Fail(err);
				        });
				    } else {
				        newTask.Succeed();
				    }
				} catch (Exception e) {
				    newTask.Fail(e);
				}
			});
			// Fail the chain if this task fails.
			OnFailed(e => {
				newTask.Fail(e);
			});
			return newTask;
		}
		
        // Save a continuation to execute the next time this task is fails.
        public Task OnFailed (Action<Exception> failAction) {
            // If we have already failed, run the provided action and return a failure
            if (State == TaskState.Failed) {
                failAction(Error); // call the action with the exception
                return FromError(Error); // return a failed task, as that is what the caller would expect
            }
            // Save the failure continuation
			_failContinuations.Add(failAction);
            return this;
        }
        
        public Task Finally (Action finallyAction) {
            if (State != TaskState.Pending) {
                finallyAction();
                return this;
            }
            _finallyContinuations.Add(finallyAction);
            return this;
        }
        
        /*
         *  Resolving this task.
         */
        
        // Mark the task as having completed successfully.
        public void Succeed () {
            if (State != TaskState.Pending) {
                throw new InvalidOperationException("Task is already completed");
            }
			if (_innerTask == null) {
				SucceedImpl();
			}
        }
        
        protected void SucceedImpl () {
            State = TaskState.Succeeded;
            foreach (var continuation in _continuations) {
                continuation();
            }
            RunFinallyContinuations();
        }
        
        // Mark the task as having failed.
        public void Fail () {
            Fail(new Exception("Task was failed manually"));
        }

        public void Fail (Exception error) {
            if (State != TaskState.Pending) {
                throw new InvalidOperationException("Task is already completed");
            }
			if (_innerTask == null) {
				FailImpl(error);
			}
        }
        
        protected void FailImpl (Exception error) {
            Error = error;
            State = TaskState.Failed;
            foreach (var continuation in _failContinuations) {
                continuation(Error);
            }
            RunFinallyContinuations();
        }
        
        // Useful at the end of a task where nobody catches errors
        public Task ThrowOnFailed () {
            OnFailed(e => {
				throw e;
			});
			return this;
        }
        
		public IEnumerator GetEnumerator () {
			while (State == TaskState.Pending) yield return null;
		}
        
        /*
         *      ---------------
         *  Grouping Tasks
         *      ---------------
         */
        
        public static Task<IEnumerable<Task>> WhenAll (IEnumerable<Task> tasks) {
            var task = new Task<IEnumerable<Task>>();
            var selectedTasks = WhenAll(tasks.Select(f => new Task<bool>(f)));
            selectedTasks.Then(results => {
                task.Succeed(results.Cast<Task>());
            });
            selectedTasks.OnFailed(err => {
                task.Fail(err);
            });
            return task;
        }
        public static Task<IEnumerable<Task>> WhenAny (IEnumerable<Task> tasks) {
            var task = new Task<IEnumerable<Task>>();
            var selectedTasks = WhenAny(tasks.Select(f => new Task<bool>(f)));
            selectedTasks.Then(results => {
                task.Succeed(results.Cast<Task>());
            });
            selectedTasks.OnFailed(err => {
                task.Fail(err);
            });
            return task;
        }

        public static Task<IEnumerable<Task<T>>> WhenAll<T> (IEnumerable<Task<T>> tasks) {
            // If there was nothing to wait on, just return a success immediately.
            if (tasks.Count() <= 0) {
                return FromResult(tasks);
            }
            var aggregateTask = new Task<IEnumerable<Task<T>>>();
            var results = new List<Task<T>>();
            var ctr = tasks.Count();
            Exception error = null;
            foreach (var task in tasks) {
                results.Add(task);
                task.Then(() => {
                    ctr--;
                    if (ctr <= 0) {
                        if (error == null) {
                            aggregateTask.Succeed(results);
                        } else {
                            aggregateTask.Fail(error);
                        }
                    }
                });
                task.OnFailed(err => {
                    if (error == null) {
                        error = err;
                    }
                    ctr--;
                    if (ctr <= 0) {
                        aggregateTask.Fail(error);
                    }
                });
            }
            return aggregateTask;
        }
        
        public static Task<IEnumerable<Task<T>>> WhenAny<T> (IEnumerable<Task<T>> tasks) {
            // If there was nothing to wait on, just return a success immediately.
            if (tasks.Count() <= 0) {
                return FromResult(tasks);
            }
            var aggregateTask = new Task<IEnumerable<Task<T>>>();
            var results = new List<Task<T>>();
            var ctr = tasks.Count();
            foreach (var task in tasks) {
                results.Add(task);
                task.Then(() => {
                    if (aggregateTask.State == TaskState.Pending) {
                        aggregateTask.Succeed(results);
                    }
                });
                task.OnFailed(err => {
                    ctr--;
                    if (ctr <= 0) {
                        aggregateTask.Fail(err);
                    }
                });
            }
            return aggregateTask;
        }
        
		protected void RunFinallyContinuations () {
			foreach (var action in _finallyContinuations) {
				action();
			}
		}
    
	}
    
	public class Task<T> : Task {
		T _result;
		
    	public Task() { }
    	
    	public Task(Task innerTask) {
            _innerTask = innerTask;
            innerTask.Then(() => {
                SucceedImpl(default(T));
            });
            innerTask.OnFailed(err => {
                FailImpl(err);
            });
        }
        
        public Task(Task<T> innerTask) {
			_innerTask = innerTask;
			innerTask.Then(result => {
                SucceedImpl(result);
            });
			innerTask.OnFailed(err => {
				FailImpl(err);
			});
        }
        
        /*
         *  State and completion
         */
        
        public T Result {
            get {
                if (State != TaskState.Succeeded) {
                    throw new InvalidOperationException("Cannot retrieve the result of a task that is pending or failed.");
                }
                return _result;
            }
            set {
                _result = value;
            }
        }
        
        /*
         *  Resolving this task.
         */
        
        // Mark the task as having completed successfully.
        public void Succeed (T result) {
			if (State != TaskState.Pending) {
                throw new InvalidOperationException("Task is already completed");
            }
            if (_innerTask == null) {
				SucceedImpl(result);
			}
        }
        
        private void SucceedImpl (T result) {
            State = TaskState.Succeeded;
            Result = result;
            foreach (var continuation in _continuations) {
                continuation();
            }
            RunFinallyContinuations();
        }
        
        public Task Then (Action<T> action) {
			return base.Then(() => {
				action(Result);
			});
        }
        public virtual Task Then (Func<T, Task> func) {
			return base.Then(() => {
				return func(Result);
			});
        }
        public virtual Task<R> Then<R> (Func<T, Task<R>> func) {
			return Then(() => {
				return func(Result);
			});
		}
		public virtual Task<R> Then<R> (Func<T, R> func) {
			var newTask = new Task<R>();
			base.Then(() => { 
				R result = func(Result);
				newTask.Succeed(result);
			}).OnFailed(newTask.Fail);
			return newTask;
		}
		
		public Task<T> Finally (Action finallyAction) {
			if (State != TaskState.Pending) {
				finallyAction();
				return this;
			}
			_finallyContinuations.Add(finallyAction);
			return this;
		}
		
		// Useful at the end of a task where nobody catches errors
		public new Task<T> ThrowOnFailed (){
            OnFailed(e => {
                throw e;
            });
            return this;
        }
    }
}
