// Stands in for the native plugins' asynchronous answers: queued callbacks run on the Unity main thread on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginRunner : MonoBehaviour {
    private static PluginRunner instance;
    private readonly List<KeyValuePair<float, Action>> queue = new List<KeyValuePair<float, Action>>();

    // Runs the action on the first frame after `seconds` of game time (0: the next frame).
    public static void After(float seconds, Action action) {
        if (instance == null) {
            GameObject go = new GameObject("PluginRunner");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PluginRunner>();
        }
        instance.queue.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
    }

    private void Update() {
        Predicate<KeyValuePair<float, Action>> isDue = e => Time.time > e.Key;
        List<KeyValuePair<float, Action>> due = queue.FindAll(isDue);
        queue.RemoveAll(isDue);
        foreach (KeyValuePair<float, Action> e in due) {
            e.Value();
        }
    }
}
