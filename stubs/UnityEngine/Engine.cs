// Stand-in for the Unity player itself: the host's entry points (Start, Step, Run, Reset), the player loop on a simulated clock, the life cycle, coroutines, invokes, Destroy and scene changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method_name;
            public float at;
        }

        /// <summary>
        /// Each Step advances the simulated clock by exactly this much, so every frame lasts one
        /// thirtieth of a second, whereas Unity's frame time follows real elapsed time.
        /// </summary>
        internal const float FrameTime = 1f / 30f;
        private const float Epsilon = 1E-04f;
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static long frame;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<Object> destroys = new List<Object>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> scene_loads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, List<MethodInfo>> method_cache = new Dictionary<KeyValuePair<Type, string>, List<MethodInfo>>();

        public static event Action<string> Logged;

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        internal static float clock
        {
            get { return (float)(frame / 30.0); }
        }

        public static void Start(string firstScene)
        {
            try
            {
                SceneLoader.SetGameAssembly(Assembly.Load("Game"));
            }
            catch (IOException)
            {
            }
            LoadSceneNow(firstScene);
        }

        public static void Step()
        {
            frame++;
            GameObject[] snapshot = objects.ToArray();
            foreach (GameObject go in snapshot)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.started && IsRunning(b))
                    {
                        CallStart(b);
                    }
                }
            }
            foreach (GameObject go in snapshot)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || !IsRunning(b))
                    {
                        continue;
                    }
                    if (!b.started)
                    {
                        CallStart(b);
                    }
                    if (IsRunning(b))
                    {
                        // Update is the only per-frame message sent here; FixedUpdate and
                        // LateUpdate, which Unity's player loop also calls, are never called by
                        // this host.
                        Call(b, "Update");
                    }
                }
            }
            RunCoroutines(false);
            RunInvokes();
            Protect(() => DG.Tweening.DOTween.Step(FrameTime));
            RunCoroutines(true);
            RunDestroys();
            while (scene_loads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = scene_loads[0];
                scene_loads.RemoveAt(0);
                LoadSceneNow(load.Key);
                if (load.Value != null)
                {
                    load.Value.SetDone(true);
                }
            }
        }

        public static void Run(float seconds)
        {
            long frames = (long)Math.Ceiling(seconds * 30.0 - Epsilon);
            for (long i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyObject(go);
                }
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            scene_loads.Clear();
            DG.Tweening.DOTween.Clear();
            PlayerPrefs.ClearCache();
            QuitRequested = false;
            SceneManager.active_scene_name = "";
        }

        public static void SendApplicationPause(bool pause)
        {
            SendToAll("OnApplicationPause", pause);
        }

        public static void SendApplicationFocus(bool focus)
        {
            SendToAll("OnApplicationFocus", focus);
        }

        private static void SendToAll(string methodName, bool value)
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && c.awoken && !c.destroyed && go.activeInHierarchy)
                    {
                        Call(c, methodName, value);
                    }
                }
            }
        }

        internal static void RaiseLogged(string line)
        {
            Action<string> logged = Logged;
            if (logged != null)
            {
                logged(line);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        // Runs an engine callback as Unity does: an exception is logged and the frame goes on.
        internal static void Protect(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError((e.InnerException ?? e).ToString());
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        private static bool IsRunning(Behaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void CallStart(Behaviour b)
        {
            b.started = true;
            IEnumerator routine = Call(b, "Start") as IEnumerator;
            if (routine != null && b is MonoBehaviour)
            {
                StartCoroutine((MonoBehaviour)b, routine, null);
            }
        }

        // Methods of that name declared on the type or its bases (private ones too), most derived first.
        private static List<MethodInfo> FindMethods(Type type, string methodName)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, methodName);
            List<MethodInfo> found;
            if (!method_cache.TryGetValue(key, out found))
            {
                found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(AnyInstance))
                    {
                        if (m.Name == methodName && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            found.Add(m);
                        }
                    }
                }
                method_cache[key] = found;
            }
            return found;
        }

        private static MethodInfo FindMethod(Type type, string methodName, bool hasArg, object arg)
        {
            MethodInfo fallback = null;
            foreach (MethodInfo m in FindMethods(type, methodName))
            {
                ParameterInfo[] parameters = m.GetParameters();
                if (!hasArg && parameters.Length == 0)
                {
                    return m;
                }
                if (hasArg && parameters.Length == 1 && (arg == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(arg)))
                {
                    return m;
                }
                if (fallback == null)
                {
                    fallback = m;
                }
            }
            return fallback;
        }

        private static object Invoke(object target, MethodInfo m, bool hasArg, object arg)
        {
            int count = m.GetParameters().Length;
            object[] args = count == 0 ? null : new object[] { hasArg ? arg : null };
            object result = null;
            Protect(() => result = m.Invoke(target, args));
            return result;
        }

        private static object Call(Component c, string methodName)
        {
            MethodInfo m = FindMethod(c.GetType(), methodName, false, null);
            return m != null && m.GetParameters().Length == 0 ? Invoke(c, m, false, null) : null;
        }

        private static void Call(Component c, string methodName, bool value)
        {
            MethodInfo m = FindMethod(c.GetType(), methodName, true, value);
            if (m != null && m.GetParameters().Length == 1)
            {
                Invoke(c, m, true, value);
            }
        }

        internal static void SendMessage(GameObject go, string methodName, bool hasArg, object value, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed)
                    {
                        continue;
                    }
                    MethodInfo m = FindMethod(c.GetType(), methodName, hasArg, value);
                    if (m != null)
                    {
                        received = true;
                        Invoke(c, m, hasArg, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool runLifecycle)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (Exception e)
            {
                Debug.LogError("AddComponent " + type.Name + " failed: " + e.Message);
                return null;
            }
            c.game_object = go;
            go.components.Add(c);
            if (runLifecycle && go.activeInHierarchy)
            {
                AwakeAndEnable(c);
            }
            return c;
        }

        private static void AwakeAndEnable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.enable_called && !b.destroyed && c.gameObject.activeInHierarchy)
            {
                b.enable_called = true;
                Call(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.destroyed && !(c is Transform))
                {
                    AwakeAndEnable(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enable_called)
                {
                    b.enable_called = false;
                    Call(b, "OnDisable");
                }
            }
            StopCoroutines(go, null);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    DeactivateTree(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled && !b.enable_called)
            {
                b.enable_called = true;
                Call(b, "OnEnable");
            }
            else if (!b.enabled && b.enable_called)
            {
                b.enable_called = false;
                Call(b, "OnDisable");
            }
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.method_name = methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, bool hasArg, object value)
        {
            MethodInfo m = FindMethod(owner.GetType(), methodName, hasArg, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(owner, Invoke(owner, m, hasArg, value) as IEnumerator, methodName);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && co.method_name == methodName)
                {
                    co.done = true;
                }
            }
        }

        private static void StopCoroutines(GameObject go, MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner) || (owner == null && ReferenceEquals(co.owner.game_object, go)))
                {
                    co.done = true;
                }
            }
        }

        // Runs the coroutine up to its next yield (through nested IEnumerators) and records what it waits for.
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    co.done = true;
                    break;
                }
                if (co.done)
                {
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waiting_for = current;
                co.yield_frame = frame;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null)
                {
                    co.resume_at = clock + wait.seconds;
                }
                break;
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object waiting_for = co.waiting_for;
            if (waiting_for is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || frame <= co.yield_frame)
            {
                return false;
            }
            if (waiting_for is WaitForSeconds)
            {
                // The wait is measured on the simulated frame clock rather than Unity's scaled
                // game time.
                return clock >= co.resume_at - Epsilon;
            }
            if (waiting_for is Coroutine)
            {
                return ((Coroutine)waiting_for).done;
            }
            if (waiting_for is AsyncOperation)
            {
                return ((AsyncOperation)waiting_for).isDone;
            }
            if (waiting_for is WWW)
            {
                return ((WWW)waiting_for).isDone;
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && IsReady(co, endOfFrame))
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        // Invoke and Destroy

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            PendingInvoke p = new PendingInvoke();
            p.owner = owner;
            p.method_name = methodName;
            p.at = clock + time;
            invokes.Add(p);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke p in invokes.ToArray())
            {
                if (p.at > clock + Epsilon)
                {
                    continue;
                }
                invokes.Remove(p);
                if (p.owner.destroyed)
                {
                    continue;
                }
                MethodInfo m = FindMethod(p.owner.GetType(), p.method_name, false, null);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method_name + " couldn't be called.");
                    continue;
                }
                Invoke(p.owner, m, false, null);
            }
        }

        internal static void QueueDestroy(Object target)
        {
            destroys.Add(target);
        }

        private static void RunDestroys()
        {
            Object[] targets = destroys.ToArray();
            destroys.Clear();
            foreach (Object target in targets)
            {
                if (target.destroyed)
                {
                    continue;
                }
                if (target is GameObject)
                {
                    DestroyObject((GameObject)target);
                }
                else if (target is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                }
                else if (target is Component)
                {
                    DestroyComponent((Component)target);
                }
                else
                {
                    target.destroyed = true;
                }
            }
        }

        private static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                DeactivateTree(go);
            }
            CallOnDestroy(go);
            MarkDestroyed(go);
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
        }

        private static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !c.destroyed)
                {
                    Call(c, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                CallOnDestroy(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            StopCoroutines(go, null);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
        }

        private static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enable_called)
            {
                b.enable_called = false;
                Call(b, "OnDisable");
            }
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            if (c is MonoBehaviour)
            {
                StopCoroutines(null, (MonoBehaviour)c);
            }
        }

        // Scenes

        internal static void QueueSceneLoad(string sceneName, AsyncOperation operation)
        {
            scene_loads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
        }

        private static void LoadSceneNow(string sceneName)
        {
            // Scenes are read from .scene files in a Scenes folder beside the program rather than
            // from Unity's build; a missing file only logs the error and leaves the current scene
            // loaded.
            string path = Path.Combine(AppContext.BaseDirectory, "Scenes", sceneName + ".scene");
            if (!File.Exists(path))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.dont_destroy_on_load)
                {
                    DestroyObject(go);
                }
            }
            SceneManager.active_scene_name = sceneName;
            SceneLoader.LoadScene(path);
            SceneManager.RaiseSceneLoaded(sceneName);
        }

        // Instantiate

        internal static Object Instantiate(Object original)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            GameObject clone;
            if (source.is_asset && source.prefab_path != null)
            {
                clone = SceneLoader.BuildPrefabInstance(source.prefab_path);
            }
            else
            {
                clone = SceneLoader.CloneTree(source);
            }
            clone.name = source.name + "(Clone)";
            if (clone.activeInHierarchy)
            {
                ActivateTree(clone);
            }
            if (component == null)
            {
                return clone;
            }
            return SceneLoader.MatchComponent(source, clone, component);
        }
    }
}
