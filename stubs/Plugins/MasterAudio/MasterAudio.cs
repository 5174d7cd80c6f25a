// Stands in for DarkTonic MasterAudio: no audio device, so a sound that plays is printed; keeps what plays, mute and the playlist volume.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {
    public class MasterAudio {
        internal static readonly HashSet<string> playing = new HashSet<string>();
        internal static bool muted;
        internal static float playlistVolume = 1f;

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f) {
            if (delaySoundTime > 0f) {
                PluginRunner.After(delaySoundTime, () => PlaySound(sType, volumePercentage, pitch));
                return;
            }
            playing.Add(sType);
            if (!muted) {
                Debug.Log("[Sound] " + sType);
            }
        }

        public static void PlaySoundAndForget(string sType) {
            PlaySound(sType);
        }

        public static void StopAllOfSound(string sType) {
            playing.Remove(sType);
        }

        public static void FadeOutAllOfSound(string sType, float fadeTime) {
            PluginRunner.After(fadeTime, () => playing.Remove(sType));
        }

        // The playlists reach the volume at the end of the fade.
        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) {
            PluginRunner.After(fadeTime, () => playlistVolume = targetVolume);
        }

        public static void MuteEverything() {
            muted = true;
        }

        public static void UnmuteEverything() {
            muted = false;
        }
    }
}
