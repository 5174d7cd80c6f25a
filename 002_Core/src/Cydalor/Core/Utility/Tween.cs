using System;
using System.Collections;
using UnityEngine;

namespace Cydalor.Core.Utility
{
    // A move set up in the inspector and played on a GameObject: by offset (local) over duration,
    // optionally back again (pingPong), loops times (0 = until the target is deactivated).
    [Serializable]
    public class Tween
    {
        public Vector3 offset;
        public float duration = 0.5f;
        public EaseType easeType = EaseType.QuadraticInOut;
        public bool pingPong;
        public int loops = 1;

        public TweenHandle Play(GameObject target)
        {
            Vector3 from = target.transform.localPosition;
            return Launch(target.transform, from, from + offset, duration, easeType, true, pingPong, loops);
        }

        public static TweenHandle MoveBy(GameObject target, Vector3 delta, float duration, EaseType easeType)
        {
            Vector3 from = target.transform.position;
            return Launch(target.transform, from, from + delta, duration, easeType, false, false, 1);
        }

        public static TweenHandle MoveTo(GameObject target, Vector3 position, float duration, EaseType easeType, bool local)
        {
            Vector3 from = local ? target.transform.localPosition : target.transform.position;
            return Launch(target.transform, from, position, duration, easeType, local, false, 1);
        }

        static TweenHandle Launch(Transform target, Vector3 from, Vector3 to, float duration, EaseType easeType, bool local, bool pingPong, int loops)
        {
            TweenHandle handle = new TweenHandle();
            TweenRunner.Main.StartCoroutine(Run(handle, target, from, to, duration, easeType, local, pingPong, loops));
            return handle;
        }

        static IEnumerator Run(TweenHandle handle, Transform target, Vector3 from, Vector3 to, float duration, EaseType easeType, bool local, bool pingPong, int loops)
        {
            for (int i = 0; loops <= 0 || i < loops; i++)
            {
                for (int leg = 0; leg < (pingPong ? 2 : 1); leg++)
                {
                    Vector3 a = leg == 0 ? from : to;
                    Vector3 b = leg == 0 ? to : from;
                    float time = 0f;
                    do
                    {
                        yield return null;
                        if (handle.finished || target == null)
                        {
                            yield break;
                        }
                        if (loops <= 0 && !target.gameObject.activeInHierarchy)
                        {
                            SetPosition(target, from, local);
                            handle.Complete();
                            yield break;
                        }
                        time = Math.Min(time + Time.deltaTime, duration);
                        SetPosition(target, a + (b - a) * Easing.Ease(0f, 1f, duration, time, easeType), local);
                    } while (time < duration);
                }
            }
            handle.Complete();
        }

        static void SetPosition(Transform target, Vector3 position, bool local)
        {
            if (local)
            {
                target.localPosition = position;
            }
            else
            {
                target.position = position;
            }
        }
    }
}
