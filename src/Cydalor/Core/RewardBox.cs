/*
 * Plays the reward box's idle tween and its unwrap sequence. PlayUnwrapAnimation is a coroutine
 * the caller must start. It sets a shake intensity that Update uses to jitter the box around its
 * starting position for the given duration with a shake sound. It then restores the position,
 * spawns the break effect and plays the pop and win sounds.
 */
using UnityEngine;
using Cydalor.Core.Utility;
using System.Collections;

namespace Cydalor.Core
{
	public class RewardBox : MonoBehaviour
	{
		public GameObject boxBreak;

		public Tween unselectedTween = new Tween();

		float shakeIntensity = 0.0f;
		Vector3 originPosition;

		#region API functions
		public void PlayUnselectedAnim() {
			unselectedTween.Play(gameObject);
		}

		public IEnumerator PlayUnwrapAnimation(float duration) {
			// The origin is captured before shaking starts, because Update offsets the box from
			// this position.
			originPosition = transform.position;
			shakeIntensity = 0.15f;
			DarkTonic.MasterAudio.MasterAudio.PlaySound("Box_Shake");

			yield return new WaitForSeconds(duration);

			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("Box_Shake");
			shakeIntensity = 0.0f;
			// The exact origin is restored, because Update leaves the box at its last random
			// offset.
			transform.position = originPosition;

			Instantiate(boxBreak, transform.position, transform.rotation);
			DarkTonic.MasterAudio.MasterAudio.PlaySound("Box_Pop");
			DarkTonic.MasterAudio.MasterAudio.PlaySound("Reward_Win", 1, null, 0.2f);
		}

		#endregion

		#region private functions
		public void Update() {
			if (shakeIntensity > 0) {
				// Each frame the box moves to a random point inside a sphere of radius 0.15 around
				// the origin.
				transform.position = originPosition + Random.insideUnitSphere * shakeIntensity;
			}
		}
		#endregion
	}
}
