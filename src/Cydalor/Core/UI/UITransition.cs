/*
 * Plays named UI state transitions on the owning GameObject, forward or in reverse, animated or
 * instant. The methods that return an IEnumerator let a caller run and wait on the transition,
 * while the void variants start it on this behaviour. Every variant runs through _Play, which
 * looks up the states, records them in playingStates so StopAll can halt them, starts each state
 * concurrently, waits for all of them, then removes them from the record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using System.Linq;

namespace Cydalor.Core.UI {
    public class UITransition: CoreBehaviour {
        [ReorderableList]
        public UIStateList StateList;

        /// <summary>
        /// A state started twice is listed twice, and each finished run removes one entry.
        /// </summary>
        List<UIState> playingStates = new List<UIState>();

        public IEnumerator PlayCoroutine(string state) {
            return _Play(state, UITransitionDirection.Forward, false);
        }
        public IEnumerator PlayReverseCoroutine(string state) {
            return _Play(state, UITransitionDirection.Reverse, false);
        }
        public IEnumerator PlayInstantCoroutine(string state) {
            return _Play(state, UITransitionDirection.Forward, true);
        }
        public IEnumerator PlayReverseInstantCoroutine(string state) {
            return _Play(state, UITransitionDirection.Reverse, true);
        }

        public void Play(string state) {
            StartCoroutine(_Play(state, UITransitionDirection.Forward, false));
        }
        public void PlayReverse(string state) {
            StartCoroutine(_Play(state, UITransitionDirection.Reverse, false));
        }
        public void PlayInstant(string state) {
            StartCoroutine(_Play(state, UITransitionDirection.Forward, true));
        }
        public void PlayReverseInstant(string state) {
            StartCoroutine(_Play(state, UITransitionDirection.Reverse, true));
        }

        /// <summary>
        /// Stopping this behaviour's coroutines first also halts each state's Play coroutine and
        /// any _Play it started, so the states are then told to stop and the list is emptied.
        /// </summary>
        public void StopAll() {
            StopAllCoroutines();
            foreach(var item in playingStates) {
                item.Stop();
            }
            playingStates.Clear();
        }

        IEnumerator _Play(string stateName, UITransitionDirection dir, bool instant) {
            UIState[] states = StateList.GetStates(stateName);
            // An unknown state name plays nothing and records nothing.
            if(states == null) yield break;
            playingStates.AddRange(states);

            var coroutines = new List<Coroutine>();

            foreach(var state in states) {
                // The object is activated before each start because Unity cannot start a coroutine
                // on an inactive GameObject.
                gameObject.SetActive(true);
                coroutines.Add(StartCoroutine(state.Play(gameObject, dir, instant)));
            }

            // Waiting on each coroutine in turn only ends once the slowest state has finished.
            foreach(var coroutine in coroutines) {
                yield return coroutine;
            }

            foreach(var state in states) {
                playingStates.Remove(state);
            }
        }
    }
}
