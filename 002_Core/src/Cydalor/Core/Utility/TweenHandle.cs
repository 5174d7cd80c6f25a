using System;
using System.Collections;

namespace Cydalor.Core.Utility
{
    public class TweenHandle
    {
        internal bool finished;
        private bool mCancelled;
        private Action mOnComplete;

        // Runs action when the tween completes (at once if it already has); not after Cancel.
        public TweenHandle OnComplete(Action action)
        {
            if (!finished)
            {
                mOnComplete += action;
            }
            else if (!mCancelled)
            {
                action();
            }
            return this;
        }

        // Stops the tween where it is. Does nothing once it has ended.
        public void Cancel()
        {
            mCancelled |= !finished;
            finished = true;
            mOnComplete = null;
        }

        public IEnumerator Wait()
        {
            while (!finished)
            {
                yield return null;
            }
        }

        internal void Complete()
        {
            Action onComplete = mOnComplete;
            finished = true;
            mOnComplete = null;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
