// Shared test helper: every test runs alone, from a fresh data folder, with the game's, the example's
// and the stand-ins' static state put back as it was before the first test ran.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static List<(FieldInfo field, object value, object contents)> snapshot;

    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        if (snapshot == null)
        {
            Host.Reset(DataPath);
            snapshot = Take();
        }
        else Restore();
        Host.Reset(DataPath);
        Scenes.RegisterAll();
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    protected static void Load(string scene) => Host.LoadFirstScene(scene);

    /// <summary>Feeds the example's typed commands, one a line.</summary>
    protected static void Run(string commands)
    {
        foreach (string line in commands.Split('\n')) Commands.Run(line);
    }

    protected static List<string> Screen() => Commands.Screen();

    /// <summary>Stdout written while the action runs (logs, GA lines, share lines).</summary>
    protected static string Capture(Action action)
    {
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(old); }
        return writer.ToString();
    }

    /// <summary>Frames until done() holds, at most maxSeconds of them; tells whether it holds.</summary>
    protected static bool RunUntil(Func<bool> done, float maxSeconds = 20)
    {
        for (int i = 0; i < maxSeconds * 60 && !done(); i++) Host.Frame();
        return done();
    }

    /// <summary>The menu with the tutorial already seen (as saved), then Play: the run is on and the
    /// runner takes lane keys (3 s after the start).</summary>
    protected static Avatar StartRun()
    {
        PlayerPrefs.SetInt(GameManager.KEY_IS_TUTORIAL, 0);
        Load("LaneTest");
        Run("wait 2\nclick ButtonPlay\nwait 3.2");
        Assert.True(GameManager.avatar.enabled && GameManager.isStartCountTime);
        return GameManager.avatar;
    }

    /// <summary>An inactive object: it gets its Awake when activated, after the test has set its fields.</summary>
    protected static GameObject Inactive(string name, Transform parent = null, float z = 0)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(0, 0, z);
        return go;
    }

    // Every static field of the Game, Stubs and Example assemblies (closed generic bases included),
    // const fields skipped; collections and plug-in objects held in readonly fields by their contents.
    static List<(FieldInfo, object, object)> Take()
    {
        var list = new List<(FieldInfo, object, object)>();
        var types = new HashSet<Type>();
        foreach (Assembly a in new[] { typeof(GameManager).Assembly, typeof(Host).Assembly, typeof(Commands).Assembly })
            foreach (Type t in a.GetTypes())
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    if (!b.ContainsGenericParameters) types.Add(b);
        foreach (Type t in types)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral)
                {
                    object v = f.GetValue(null);
                    list.Add((f, v, Contents(v, 0)));
                }
        return list;
    }

    static void Restore()
    {
        foreach (var (f, v, contents) in snapshot)
        {
            if (!f.IsInitOnly) f.SetValue(null, v);
            Put(v, contents);
        }
    }

    static bool Own(Type t) => t.Assembly == typeof(GameManager).Assembly || t.Assembly == typeof(Host).Assembly;

    static object Contents(object v, int depth)
    {
        switch (v)
        {
            case null: case string: case Delegate: case UnityEngine.Object: return null;
            case Array a: return a.Cast<object>().ToArray();
            case IDictionary d: return d.Keys.Cast<object>().Select(k => (k, d[k])).ToList();
            case IList l: return l.Cast<object>().ToList();
            case IEnumerable e when v.GetType().GetMethod("Clear") != null: return e.Cast<object>().ToList();
        }
        if (depth > 1 || !Own(v.GetType()) || v.GetType().IsValueType) return null;
        var fields = new List<(FieldInfo, object, object)>();
        for (Type t = v.GetType(); t != null && Own(t); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object x = f.GetValue(v);
                fields.Add((f, x, Contents(x, depth + 1)));
            }
        return fields;
    }

    static void Put(object v, object contents)
    {
        if (contents == null) return;
        switch (v)
        {
            case Array a:
                var items = (object[])contents;
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return;
            case IDictionary d:
                d.Clear();
                foreach (var (k, x) in (List<(object, object)>)contents) d[k] = x;
                return;
            case IList l:
                l.Clear();
                foreach (object x in (List<object>)contents) l.Add(x);
                return;
            case IEnumerable:
                v.GetType().GetMethod("Clear").Invoke(v, null);
                MethodInfo add = v.GetType().GetMethod("Add") ?? v.GetType().GetMethod("Enqueue") ?? v.GetType().GetMethod("Push");
                foreach (object x in (List<object>)contents) add.Invoke(v, new[] { x });
                return;
        }
        foreach (var (f, x, inner) in (List<(FieldInfo, object, object)>)contents)
        {
            f.SetValue(v, x);
            Put(x, inner);
        }
    }
}
