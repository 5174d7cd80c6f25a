// Stands in for DarkTonic MasterAudio: no audio device, so a sound that plays is printed, unless muted; stops and fades have nothing to act on.
using UnityEngine;

namespace DarkTonic.MasterAudio {
    public class MasterAudio {
        internal static bool muted;

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f) {
            if (delaySoundTime > 0f) {
                PluginRunner.After(delaySoundTime, () => PlaySound(sType, volumePercentage, pitch));
                return;
            }
            if (!muted) {
                Debug.Log("[Sound] " + sType);
            }
        }

        public static void PlaySoundAndForget(string sType) {
            PlaySound(sType);
        }

        public static void StopAllOfSound(string sType) { }

        public static void FadeOutAllOfSound(string sType, float fadeTime) { }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) { }

        public static void MuteEverything() {
            muted = true;
        }

        public static void UnmuteEverything() {
            muted = false;
        }
    }
}
