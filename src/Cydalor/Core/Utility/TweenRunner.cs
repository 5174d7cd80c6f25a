using UnityEngine;

namespace Cydalor.Core.Utility
{
    // Hosts the tween coroutines, so tweens run by themselves and survive scene changes.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _instance;

        public static TweenRunner Main
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("TweenRunner");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<TweenRunner>();
                }
                return _instance;
            }
        }
    }
}
