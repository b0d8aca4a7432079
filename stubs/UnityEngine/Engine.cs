// Stand-in for Unity's engine part: the player loop (frame order, messages, coroutines, Invoke, Destroy, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> sceneOrder = new List<string>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static string pendingLoad, loadedLevel;
        internal static bool building, quitRequested;

        static readonly Dictionary<(Type, string), (MethodInfo, int)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // Calls a message (private or public, 0 or 1 parameter) on a script; exceptions are logged as Unity does.
        internal static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (Type t = key.Item1; m.Item1 == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1) { m = (mi, mi.GetParameters().Length); break; }
                methods[key] = m;
            }
            if (m.Item1 == null) return null;
            try { return m.Item1.Invoke(mb, m.Item2 == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            catch (ArgumentException e) { Debug.LogError(e); }
            return null;
        }

        internal static Type TypeByName(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var t in all)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return types[name] = t;
            }
            return null;
        }

        // Components T of live in-scene objects (only of active ones if `running`), in creation order.
        internal static List<T> Components<T>(bool running) where T : Component
        {
            var list = new List<T>();
            foreach (var g in objects)
                if (running ? g.running : g.inScene)
                    foreach (var c in g.components)
                        if (c is T t) list.Add(t);
            return list;
        }

        static List<MonoBehaviour> Scripts() => Components<MonoBehaviour>(false);

        // Update or LateUpdate: every started, enabled script of an active object.
        static void Tick(string message)
        {
            foreach (var mb in Scripts())
                if (mb.live && mb.started) Call(mb, message);
        }

        // A message to every awake script of an active object, disabled ones too.
        static void Broadcast(string message, object arg = null)
        {
            foreach (var mb in Scripts())
                if (mb.awoken && mb.go.running) Call(mb, message, arg);
        }

        // Awake (once) and OnEnable for a script of a running object, unless a scene is being built.
        internal static void Wake(MonoBehaviour mb)
        {
            if (building || mb.destroyed || !mb.go.running) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            mb.Sync();
        }

        internal static void Activate(GameObject g)
        {
            if (building || !g.running) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb) Wake(mb);
            foreach (var child in g.transform.children.ToArray()) Activate(child.go);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb) mb.Sync();
            foreach (var child in g.transform.children.ToArray()) Deactivate(child.go);
        }

        // After SetActive, a parent change or MakePrefab: messages for the objects that start or stop running.
        internal static void RunningChanged(GameObject g, bool was)
        {
            bool now = g.running;
            if (now == was) return;
            if (now) { Activate(g); return; }
            Deactivate(g);
            foreach (var co in coroutines)
                if (!co.owner.go.running) co.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb, routine = routine };
            if (mb.go == null || !mb.go.running)
            {
                Debug.LogError(mb.go == null ? "StartCoroutine: a MonoBehaviour made with new has no game object"
                    : "Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            co.Step();
            return co;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (co.Ready(endOfFrame)) co.Step();
            coroutines.RemoveAll(c => c.done);
        }

        // Takes out of the list the entries whose time has come.
        static List<T> TakeDue<T>(List<T> list, Func<T, float> at)
        {
            Predicate<T> due = x => Time.Reached(at(x));
            var taken = list.FindAll(due);
            list.RemoveAll(due);
            return taken;
        }

        static void RunInvokes()
        {
            foreach (var i in TakeDue(invokes, i => i.at))
                if (!i.mb.destroyed) Call(i.mb, i.method);
        }

        static void RunDestroys()
        {
            foreach (var d in TakeDue(destroyQueue, d => d.at)) DestroyNow(d.obj);
            objects.RemoveAll(g => g.destroyed);
        }

        // OnDisable and OnDestroy, then the object (with its children) or component is gone.
        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is ignored without a message here; Unity refuses it too but
            // logs an error.
            if (o.destroyed || o is Transform) return;
            var scripts = new List<MonoBehaviour>();
            if (o is GameObject g)
            {
                var tree = new List<GameObject>();
                Subtree(g, tree);
                foreach (var x in tree)
                    foreach (var c in x.components)
                        if (c is MonoBehaviour mb) scripts.Add(mb);
                Kill(scripts);
                foreach (var x in tree) MarkDestroyed(x);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
            }
            else
            {
                if (o is MonoBehaviour mb) Kill(new List<MonoBehaviour> { mb });
                o.destroyed = true;
                if (o is Component c) c.go?.components.Remove(c);
            }
        }

        static void Kill(List<MonoBehaviour> scripts)
        {
            foreach (var mb in scripts)
                if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
            foreach (var mb in scripts)
                if (mb.awoken) Call(mb, "OnDestroy");
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
        }

        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.transform.children) Subtree(c.go, into);
        }

        // The builder registered under that name; an unknown name is an error.
        internal static Action Scene(string name) =>
            scenes.TryGetValue(name, out var build) ? build : throw new ArgumentException("Level '" + name + "' is not registered");

        // Destroys every object, builds the scene, then Awake/OnEnable and OnLevelWasLoaded; Starts come with the next frame.
        internal static void Load(string name)
        {
            Action build = Scene(name);
            foreach (var g in objects.ToArray())
                if (g.transform.parentT == null) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed);
            destroyQueue.Clear();
            invokes.RemoveAll(i => i.mb.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
            building = true;
            try { build(); }
            finally { building = false; }
            loadedLevel = name;
            foreach (var g in objects.ToArray())
                if (g.transform.parentT == null) Activate(g);
            Broadcast("OnLevelWasLoaded", sceneOrder.IndexOf(name));
        }

        internal static void Quit()
        {
            Broadcast("OnApplicationQuit");
            quitRequested = true;
        }

        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in Scripts())
                    if (mb.live && !mb.started)
                    {
                        mb.started = any = true;
                        if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                    }
            }
            // One physics step per frame with the frame's delta time, unlike Unity, which runs
            // fixed-length steps, zero or more of them per frame.
            Physics.Simulate(Time.deltaTime);
            Tick("Update");
            foreach (var c in Components<Component>(true))
                if (!(c is Behaviour b) || b.isEnabled)
                {
                    try { c.EngineTick(); }
                    catch (Exception e) { Debug.LogError(e); }
                }
            ResumeCoroutines(false);
            RunInvokes();
            Tick("LateUpdate");
            ResumeCoroutines(true);
            RunDestroys();
            if (pendingLoad != null)
            {
                string level = pendingLoad;
                pendingLoad = null;
                Load(level);
            }
            Input.EndFrame();
        }

        internal static void Reset(string dataPath)
        {
            foreach (var g in objects) MarkDestroyed(g);
            objects.Clear();
            scenes.Clear();
            sceneOrder.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingLoad = loadedLevel = null;
            building = quitRequested = false;
            Input.Reset();
            Time.Reset();
            // A fixed seed makes Random repeat the same sequence after each reset, unlike Unity,
            // which starts from a varying seed.
            Random.rng = new System.Random(0);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
        }
    }
}
