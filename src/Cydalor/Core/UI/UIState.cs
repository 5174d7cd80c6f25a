using System;
using System.Collections;
using UnityEngine;

namespace Cydalor.Core.UI {
    /// <summary>
    /// A named step of a menu's look: after `duration`, `activate` objects are switched on and
    /// `deactivate` ones off (the opposite when played in reverse).
    /// </summary>
    [Serializable]
    public class UIState {
        public string name;
        public float duration;
        public GameObject[] activate;
        public GameObject[] deactivate;

        bool stopped;

        public IEnumerator Play(GameObject target, UITransitionDirection dir, bool instant) {
            stopped = false;
            if(!instant && duration > 0) {
                yield return new WaitForSeconds(duration);
                if(stopped) yield break;
            }
            bool forward = dir == UITransitionDirection.Forward;
            SetActive(activate, forward);
            SetActive(deactivate, !forward);
        }

        public void Stop() {
            stopped = true;
        }

        static void SetActive(GameObject[] objects, bool active) {
            if(objects == null) return;
            foreach(var obj in objects) {
                obj.SetActive(active);
            }
        }
    }
}
