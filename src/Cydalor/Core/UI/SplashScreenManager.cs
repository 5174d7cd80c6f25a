using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.UI {
    /// <summary>
    /// Shows each splash screen in turn for `duration` seconds.
    /// </summary>
    public class SplashScreenManager: SingletonBehaviour<SplashScreenManager> {
        public List<GameObject> splashScreens = new List<GameObject>();
        public float duration = 2f;

        public IEnumerator RunSplashScreens() {
            foreach(var splash in splashScreens) {
                StopAll();
                splash.SetActive(true);
                yield return new WaitForSeconds(duration);
            }
        }

        /// <summary>
        /// Hides any splash screen still up.
        /// </summary>
        public void StopAll() {
            foreach(var splash in splashScreens) {
                splash.SetActive(false);
            }
        }
    }
}
