/*
 * A store tile that shows a static sprite of an unlockable player until it is selected. Selecting
 * it hides the sprite, spawns the animated prefab the first time on the "UI" sorting layer, and
 * enlarges it. Deselecting it resets the scale and, after half a second, hides the prefab and
 * brings back the static sprite. Init must run before any selection, because it sets playerData
 * and spawns the static sprite. Selection can come from scroll page events, which the tile listens
 * for from Awake to OnDestroy, or from direct calls to the public methods.
 */
using DarkTonic.MasterAudio;
using Cydalor.Core.Event;
using System.Collections;
using UnityEngine;

namespace Cydalor.Core
{
    public class PlayerStoreTile : CoreBehaviour
    {
		public SpawnPoint playerSpawnPoint;
		public SpawnPoint playerStaticSpriteSpawnPoint;
		[HideInInspector] public UnlockablePlayer playerData;

		GameObject playerGameObject;
		GameObject playerStaticSpriteGameObject;

		EventHandle<ScrollPageSelectedItemEvent> selectedHandle = null;
		EventHandle<ScrollPageDeselectedItemEvent> deselectedHandle = null;

		Coroutine deselectCoroutine;

		protected override void Awake() {
			base.Awake();

			selectedHandle = GetEventDispatcher().Subscribe<ScrollPageSelectedItemEvent>(OnSelectedEvent);
			deselectedHandle = GetEventDispatcher().Subscribe<ScrollPageDeselectedItemEvent>(OnDeselectedEvent);
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			GetEventDispatcher().Unsubscribe(selectedHandle);
			GetEventDispatcher().Unsubscribe(deselectedHandle);
		}

		void OnSelectedEvent(ScrollPageSelectedItemEvent evt) {
			OnSelected();
		}

		public void OnSelected() {
			// Cancelling the pending hide stops a quick reselect from being hidden by the earlier
			// deselect.
			if (deselectCoroutine != null) {
				StopCoroutine(deselectCoroutine);
				deselectCoroutine = null;
			}

			playerStaticSpriteGameObject.SetActive(false);

			if (playerGameObject == null) {
				// The animated player is spawned only on the first selection and reused after
				// that.
				playerGameObject = playerSpawnPoint.Spawn(playerData.Prefab);

				var renderables = playerGameObject.GetComponentsInChildren<Renderer>();

				foreach(var rend in renderables) {
					// Every renderer is moved to the "UI" sorting layer so the player draws with
					// the store interface.
					rend.sortingLayerName = "UI";
				}
            }
            else {
				playerGameObject.SetActive(true);
			}

			// The player is enlarged to 1.35 while the tile is selected.
			playerGameObject.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
		}

		void OnDeselectedEvent(ScrollPageDeselectedItemEvent evt) {
			OnDeselected();
		}

		public void OnDeselected() {
			// Any running hide is stopped so the half-second delay starts again from this
			// deselect.
			if (deselectCoroutine != null) {
				StopCoroutine(deselectCoroutine);
			}

			// If the tile was never selected, there is nothing to hide and the static sprite stays
			// visible.
			if (playerGameObject != null) {
				playerGameObject.transform.localScale = Vector3.one;
				deselectCoroutine = StartCoroutine(OnDeselectedCoroutine());
			}
		}

		IEnumerator OnDeselectedCoroutine() {
			yield return new WaitForSeconds(0.5f);
			
			playerGameObject.SetActive(false);
			playerStaticSpriteGameObject.SetActive(true);

			deselectCoroutine = null;
		}

		public void Init(UnlockablePlayer player) {
			playerData = player;
			playerStaticSpriteGameObject = playerStaticSpriteSpawnPoint.Spawn(player.StaticSpritePrefab);
		}
    }
}
