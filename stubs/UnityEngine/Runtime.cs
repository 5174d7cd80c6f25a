// Stands in for the Unity engine (headless, deterministic): MonoBehaviour, coroutines, the frame loop, scenes and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // awoken: Awake ran; live: OnEnable ran and OnDisable has not; started: Start ran.
        [NonSerialized] internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Runtime.FindMethod(GetType(), methodName, false);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Runtime.StartCoroutine(this, (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null), methodName);
        }

        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, methodName); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.stopped = true;
        }

        public void StopAllCoroutines() { Runtime.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Runtime.invokes.Add(new Runtime.Invocation { target = this, method = methodName, at = Runtime.now + time }); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done, stopped;
        internal object wait;
        internal double resumeAt;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    static class Runtime
    {
        internal struct Invocation { public MonoBehaviour target; public string method; public double at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static bool building;
        internal static string pendingLevel;
        internal static int frame;

        /// <summary>
        /// Game time advances a fixed 1/60 s per frame, so frame 30 is 0.5 s whatever the wall
        /// clock says. Unity's time follows real elapsed time.
        /// </summary>
        internal static double now { get { return frame / 60.0; } }

        // The most-derived declaration of that name (any access) with at most one parameter.
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && (found == null || (m.GetParameters().Length == 1) == withArg))
                        found = m;
            return methods[key] = found;
        }

        // Calls a message by name; false when the behaviour has no such method.
        internal static bool Send(MonoBehaviour b, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMethod(b.GetType(), name, withArg);
            if (m == null) return false;
            try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { arg } : null, null); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // Brings the messages in line with the object's state: Awake on first activation, OnEnable/OnDisable
        // on changes; deactivation stops coroutines.
        internal static void Refresh(GameObject go, bool deep)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) Refresh(b);
            if (deep)
                foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject, true);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (building || go.isPrefab || b.destroyed) return;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool want = go.activeInHierarchy && b.enabled;
            if (want != b.live)
            {
                b.live = want;
                Send(b, want ? "OnEnable" : "OnDisable");
            }
            if (!go.activeInHierarchy) StopCoroutines(b, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && (method == null || c.method == method)) c.stopped = true;
        }

        // Runs to the next yield and records what it waits for. A WWW blocks here until done.
        static void Step(Coroutine c)
        {
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                // Those waiting on it resume at once.
                c.done = true;
                foreach (Coroutine waiting in coroutines.ToArray())
                    if (waiting.wait == c && !waiting.done && !waiting.stopped) Step(waiting);
                return;
            }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.resumeAt = now + w.seconds;
            else if (c.wait is WWW www)
            {
                // Unity keeps running frames while a yielded WWW downloads. Here the whole frame
                // loop stops until the request completes, and the coroutine resumes next frame
                // because its wait is cleared.
                www.WaitForCompletion();
                c.wait = null;
            }
        }

        // Once a frame at most; a yielded Coroutine that had already ended continues next frame.
        static bool Ready(Coroutine c)
        {
            if (c.done || c.stopped || c.frame == frame) return false;
            if (c.wait is WaitForSeconds) return now >= c.resumeAt - 1e-6;
            if (c.wait is Coroutine other) return other.done;
            return true;
        }

        static void Phase(string message)
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.live) continue;
                if (message == "Start")
                {
                    if (b.started) continue;
                    b.started = true;
                }
                else if (!b.started) continue;
                Send(b, message);
            }
        }

        internal static void Frame()
        {
            frame++;
            Input.NextFrame();
            Phase("Start");
            // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it on
            // its own fixed timestep, so it can run zero or several times in a frame.
            Phase("FixedUpdate");
            Phase("Update");
            for (int i = 0; i < invokes.Count; i++)
            {
                Invocation inv = invokes[i];
                if (now < inv.at - 1e-6) continue;
                invokes.RemoveAt(i--);
                if (inv.target && !Send(inv.target, inv.method))
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
            }
            for (int i = 0; i < coroutines.Count; i++)
                if (Ready(coroutines[i])) Step(coroutines[i]);
            coroutines.RemoveAll(c => c.done || c.stopped);
            Phase("LateUpdate");
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.destroyed || !go.activeInHierarchy) continue;
                for (int j = 0; j < go.components.Count; j++)
                    if (go.components[j] is Camera cam && cam.enabled) cam.Render();
            }
            // Pending destroys and level loads run after the cameras render, so an object
            // destroyed this frame still appears in this frame's render. Unity finishes Destroy
            // before rendering.
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                string name = pendingLevel;
                pendingLevel = null;
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                LoadScene(name, true);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // OnDisable, then OnDestroy, over the whole hierarchy; then everything in it is destroyed.
        static void DestroyNow(Object target)
        {
            if (!target) return;
            var doomed = new List<Component>();
            var tree = new List<GameObject>();
            if (target is GameObject go) Collect(go, tree, doomed);
            else if (target is Component component) doomed.Add(component);
            else { target.destroyed = true; return; } // an asset, such as a texture
            foreach (Component c in doomed)
            {
                if (!(c is MonoBehaviour b)) continue;
                if (b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
                StopCoroutines(b, null);
            }
            foreach (Component c in doomed)
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
            foreach (Component c in doomed) c.destroyed = true;
            foreach (GameObject g in tree) g.destroyed = true;
            if (tree.Count > 0) tree[0].transform.Attach(null);
            else doomed[0].gameObject.components.Remove(doomed[0]);
        }

        static void Collect(GameObject go, List<GameObject> tree, List<Component> doomed)
        {
            tree.Add(go);
            doomed.AddRange(go.components);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, tree, doomed);
        }

        // Builds the scene (objects only record), then Awake/OnEnable in creation order, then OnLevelWasLoaded.
        internal static void LoadScene(string name, bool notify)
        {
            // An unregistered name gives index -1, so scenes[index] throws after loadedLevelName
            // has already changed. Unity logs an error and leaves the current level loaded.
            int index = scenes.FindIndex(s => s.Key == name);
            Application.loadedLevelName = name;
            int first = objects.Count;
            building = true;
            try { scenes[index].Value(); }
            finally { building = false; }
            for (int i = first; i < objects.Count; i++) Refresh(objects[i], false);
            if (!notify) return;
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnLevelWasLoaded", index, true);
            }
        }
    }

    // For the player and the tests: scenes built in code, prefabs, frames and input.
    public static class Host
    {
        public static void RegisterScene(string name, Action build) { Runtime.scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        // An object outside the scene (children get local position zero): no messages until instantiated.
        public static GameObject NewPrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, true);
            if (parent != null) go.transform.Attach(parent);
            return go;
        }

        public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }

        public static void LoadFirstScene(string name) { Runtime.LoadScene(name, false); }

        public static void Frame() { Runtime.Frame(); }

        public static void RunSeconds(float seconds)
        {
            int end = Runtime.frame + (int)Math.Ceiling(seconds * 60 - 1e-3);
            while (Runtime.frame < end && !QuitRequested) Runtime.Frame();
        }

        public static bool QuitRequested { get; internal set; }

        public static void SetMouse(bool down, Vector3 screenPosition)
        {
            Input.nextDown = down;
            Input.nextPosition = screenPosition;
        }

        public static void PressKey(KeyCode key) { Input.nextKeys.Add(key); }

        public static IEnumerable<GameObject> SceneObjects { get { return Runtime.objects.FindAll(o => !o.destroyed); } }
    }
}
