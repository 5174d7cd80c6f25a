using System;
using System.Collections;

namespace Cydalor.Core.Utility
{
    public class TweenHandle
    {
        internal bool finished;
        private Action mOnComplete;

        // Runs action when the tween completes; not after Cancel.
        public TweenHandle OnComplete(Action action)
        {
            mOnComplete += action;
            return this;
        }

        // Stops the tween where it is. Does nothing once it has ended.
        public void Cancel()
        {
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
            finished = true;
            if (mOnComplete != null)
            {
                mOnComplete();
            }
        }
    }
}
