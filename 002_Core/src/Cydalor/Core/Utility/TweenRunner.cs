using UnityEngine;

namespace Cydalor.Core.Utility
{
    // Hosts the tween coroutines, so tweens run by themselves and survive scene changes.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner sMain;

        public static TweenRunner Main
        {
            get
            {
                if (sMain == null)
                {
                    GameObject go = new GameObject("TweenRunner");
                    DontDestroyOnLoad(go);
                    sMain = go.AddComponent<TweenRunner>();
                }
                return sMain;
            }
        }
    }
}
