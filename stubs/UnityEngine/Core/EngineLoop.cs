// Stand-in for the engine's player loop: keeps the scene's objects, calls the scripts' messages (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy) in the engine's order each frame, resumes
// coroutines and Invoke timers, destroys at the end of the frame and loads scenes through the builders that the
// host registered. Time advances by a fixed step each frame, so runs repeat.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class InvokeTimer { public string method; public float due; public float repeat; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> pendingComponents = new List<Component>();
        static readonly List<GameObject> pendingRoots = new List<GameObject>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int deferDepth;
        static string pendingScene;

        /// <summary>True while a prefab builder runs: what it makes is an asset, kept out of the scene.</summary>
        public static bool BuildingAsset { get; internal set; }
        public static bool QuitRequested { get; internal set; }
        internal static string ActiveSceneName = "";
        internal static int ActiveSceneIndex = -1;
        internal static bool Loading { get { return loads.Count > 0 || pendingScene != null; } }

        // ---- the host's side ---------------------------------------------------------------------------------
        /// <summary>Registers the builder of a scene; the order of registration gives the build index.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }
        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : "#" + index; }
        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

        /// <summary>Clears every object, scene, timer and clock: a fresh engine (used between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); pendingComponents.Clear();
            pendingRoots.Clear(); scenes.Clear(); loads.Clear(); pendingScene = null; deferDepth = 0;
            QuitRequested = false; ActiveSceneName = ""; ActiveSceneIndex = -1;
            Time.Reset();
            Resources.Reset();
        }

        /// <summary>Loads a scene at once (as the engine does for the first scene) and awakes it.</summary>
        public static void LoadSceneNow(string name) { pendingScene = name; DoPendingLoad(); }

        /// <summary>Runs frames until Application.Quit, maxFrames, or until stop() says so.</summary>
        public static int Run(int maxFrames, Func<bool> stop = null)
        {
            int n = 0;
            while (!QuitRequested && n < maxFrames && (stop == null || !stop())) { Step(); n++; }
            return n;
        }

        /// <summary>One frame of the engine.</summary>
        public static void Step()
        {
            Time.BeginFrame();
            Input.NextFrame();
            // The engine sends the frame's input event to OnGUI before Update; the OnGUI after LateUpdate draws.
            if (Event.current.isKey || Event.current.isMouse) { CallAll("OnGUI", true); Event.current = new Event(); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate", true);
                Physics.StepTriggers();
                Time.inFixedStep = false;
            }
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start", null); }
            CallAll("Update", true);
            RunCoroutines(false);
            RunInvokes();
            CallAll("LateUpdate", true);
            DoDestroys();
            Canvas.Render();
            // OnGUI is called once here for drawing; Unity calls it at least twice per frame, a
            // Layout and a Repaint event, so code that counts OnGUI calls sees fewer here.
            CallAll("OnGUI", true);
            RunCoroutines(true);
            foreach (AsyncOperation op in loads.ToArray())
            {
                op.frames++;
                // Unlike a real load, which takes as long as the scene needs, an async load here
                // always takes fixed frames: progress is 0.45 after one frame and 0.9 after two,
                // and on the second frame, if allowSceneActivation is true, it is done and the
                // scene loads at this frame's end.
                op.progress = Math.Min(0.9f, op.frames * 0.45f);
                if (op.frames >= 2 && op.allowSceneActivation) { loads.Remove(op); pendingScene = op.sceneName; op.progress = 1; op.isDone = true; }
            }
            DoDestroys();
            DoPendingLoad();
            Time.EndFrame();
        }

        // Objects destroyed in the frame go after LateUpdate, before OnGUI, as the engine destroys before rendering.
        static void DoDestroys()
        {
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time) { destroys.Remove(d); DestroyNow(d.Key); }
        }

        // ---- scene loading -------------------------------------------------------------------------------------
        internal static void RequestLoad(string name) { pendingScene = name; }
        internal static AsyncOperation RequestLoadAsync(string name)
        {
            var op = new AsyncOperation { sceneName = name };
            loads.Add(op);
            return op;
        }

        static void DoPendingLoad()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            destroys.RemoveAll(d => d.Key == null);
            int index = SceneIndex(name);
            ActiveSceneName = name;
            ActiveSceneIndex = index;
            Time.levelLoadTime = Time.time;
            deferDepth++;
            try
            {
                // A name that is not registered still unloads the current scene and leaves an
                // empty one, with only a warning; Unity logs an error for a scene not in the build
                // and loads nothing.
                if (index < 0) Debug.LogWarning("Scene '" + name + "' is not registered: an empty scene is loaded.");
                else scenes[index].Value();
            }
            catch (Exception e) { Debug.LogException(e); }
            deferDepth--;
            FlushDeferred();
            SceneManager.RaiseSceneLoaded();
            DoDestroys();
        }

        static void FlushDeferred()
        {
            if (deferDepth > 0) return;
            var comps = pendingComponents.ToArray(); pendingComponents.Clear();
            var roots = pendingRoots.ToArray(); pendingRoots.Clear();
            foreach (Component c in comps)
                if (c is Behaviour b && !b.isDestroyed && b.gameObject.activeInHierarchy) Awaken(b);
            foreach (GameObject go in roots) AwakenTree(go);
        }

        // ---- objects -----------------------------------------------------------------------------------------
        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.ToArray(); }
        internal static int RootIndex(Transform t) { return objects.Where(o => o.transform.parent == null).ToList().IndexOf(t.gameObject); }

        internal static void Introduce(GameObject go)
        {
            if (go.isAsset) return;
            if (deferDepth > 0) pendingRoots.Add(go); else AwakenTree(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset || !(c is Behaviour b)) return;
            if (deferDepth > 0) pendingComponents.Add(c);
            else if (c.gameObject.activeInHierarchy) Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (b.awoken || b.isDestroyed) return;
            b.awoken = true;
            behaviours.Add(b);
            Call(b, "Awake", null);
            if (b.enabledValue && !b.enableCalled && !b.isDestroyed && b.gameObject.activeInHierarchy) { b.enableCalled = true; Call(b, "OnEnable", null); }
        }

        static void AwakenTree(GameObject go)
        {
            if (go.isDestroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    if (!b.awoken) Awaken(b);
                    else if (b.enabledValue && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable", null); }
                }
            foreach (Transform child in go.transform.children.ToArray()) AwakenTree(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            if (nowActive)
            {
                if (deferDepth > 0) pendingRoots.Add(go); else AwakenTree(go);
                return;
            }
            DisableTree(go);
        }

        static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.enableCalled)
                {
                    b.enableCalled = false;
                    Call(b, "OnDisable", null);
                    (b as MonoBehaviour)?.StopAllCoroutines();
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) DisableTree(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.isDestroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabledValue && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable", null); }
            else if (!b.enabledValue && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable", null); }
        }

        internal static void ScheduleDestroy(Object obj, float at) { destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            // An Object that is neither a GameObject nor a Component, such as a ScriptableObject,
            // is only marked destroyed and gets no OnDisable or OnDestroy here, though Unity sends
            // both to a ScriptableObject.
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                go.transform.parentValue?.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.isDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable", null); }
                if (b.awoken) Call(b, "OnDestroy", null);
                if (b is MonoBehaviour m) { m.StopAllCoroutines(); m.invokes.Clear(); }
                behaviours.Remove(b);
            }
            c.isDestroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable", null); }
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.isDestroyed = true;
            objects.Remove(go);
        }

        // ---- messages ------------------------------------------------------------------------------------------
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length == args ? 0 : 1).FirstOrDefault();
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the named message on a script, if it has it; exceptions are logged and the loop goes on.</summary>
        internal static bool Call(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        static void CallAll(string name, bool needStarted)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if ((!needStarted || b.started) && b.isActiveAndEnabled)
                    Call(b, name, null);
        }

        // ---- coroutines and invokes ----------------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.isDestroyed) { coroutines.Remove(c); continue; }
                if (!endOfFrame && c.steppedFrame == Time.frameCount) continue;
                if (c.Ready(endOfFrame)) c.Step();
            }
        }

        static void RunInvokes()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!(b is MonoBehaviour m) || m.invokes.Count == 0 || !m.gameObject.activeInHierarchy) continue;
                foreach (InvokeTimer timer in m.invokes.ToArray())
                {
                    if (timer.due > Time.time || m.isDestroyed) continue;
                    if (timer.repeat >= 0) timer.due += Math.Max(timer.repeat, Time.deltaTime > 0 ? Time.deltaTime : 0.001f);
                    else m.invokes.Remove(timer);
                    if (!Call(m, timer.method, null)) Debug.LogError("Trying to Invoke method: " + m.GetType().Name + "." + timer.method + " couldn't be called.");
                }
            }
        }
    }
}
