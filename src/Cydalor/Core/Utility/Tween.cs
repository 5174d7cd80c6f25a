/*
 * Moves a Transform between two points over time, with easing. Play (local, by offset), MoveBy
 * (world) and MoveTo (either space) read the start position at call time and pass it to Launch.
 * Launch runs Run on the shared TweenRunner and returns a handle at once. Run moves the target
 * once a frame until the clamped time reaches duration, then completes the handle. Cancelling the
 * handle or destroying the target ends it without completing.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cydalor.Core.Utility
{
    // A move set up in the inspector and played on a GameObject: by offset (local) over duration.
    [Serializable]
    public class Tween
    {
        public Vector3 offset;
        public float duration = 0.5f;
        public EaseType easeType = EaseType.QuadraticInOut;

        public TweenHandle Play(GameObject target)
        {
            Vector3 from = target.transform.localPosition;
            return Launch(target.transform, from, from + offset, duration, easeType, true);
        }

        public static TweenHandle MoveBy(GameObject target, Vector3 delta, float duration, EaseType easeType)
        {
            Vector3 from = target.transform.position;
            return Launch(target.transform, from, from + delta, duration, easeType, false);
        }

        public static TweenHandle MoveTo(GameObject target, Vector3 position, float duration, EaseType easeType, bool local)
        {
            Vector3 from = local ? target.transform.localPosition : target.transform.position;
            return Launch(target.transform, from, position, duration, easeType, local);
        }

        static TweenHandle Launch(Transform target, Vector3 from, Vector3 to, float duration, EaseType easeType, bool local)
        {
            TweenHandle handle = new TweenHandle();
            TweenRunner.Main.StartCoroutine(Run(handle, target, from, to, duration, easeType, local));
            return handle;
        }

        static IEnumerator Run(TweenHandle handle, Transform target, Vector3 from, Vector3 to, float duration, EaseType easeType, bool local)
        {
            float time = 0f;
            do
            {
                // Waits a frame first, so a Cancel right after launch stops the tween before any
                // move.
                yield return null;
                if (handle.finished || target == null)
                {
                    yield break;
                }
                // Clamped so the last step lands exactly on duration and Ease returns exactly to:
                // 0.45 + 0.1 with duration 0.5 gives 0.5.
                time = Math.Min(time + Time.deltaTime, duration);
                Vector3 position = from + (to - from) * Easing.Ease(0f, 1f, duration, time, easeType);
                if (local)
                {
                    target.localPosition = position;
                }
                else
                {
                    target.position = position;
                }
            } while (time < duration);
            handle.Complete();
        }
    }
}
