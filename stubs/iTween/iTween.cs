// Stands in for the iTween tweening plug-in: a plain stand-in. Each MoveTo / ValueTo / AudioTo adds
// an iTween component to the target that runs the tween in Update (scaled time unless
// "ignoretimescale"), calls "onupdate" each frame for ValueTo and sends "oncomplete" at the end.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInExpo, easeOutExpo }

    enum Kind { Move, Value, Audio }

    Kind kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    bool realTime, isLocal, running, begun;
    EaseType ease = EaseType.easeOutExpo;
    Vector3[] points;
    AudioSource source;
    float fromValue, toValue;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves to "position" (a Vector3) or along "path" (an iTweenPath's name), in local
    /// space when "islocal".</summary>
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

    /// <summary>Runs "from" to "to" (floats), sending "onupdate" the current value each frame.</summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

    /// <summary>Fades the target's AudioSource volume (pitch is not modelled).</summary>
    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        Launch(target, Hash("volume", volume, "pitch", pitch, "time", time), Kind.Audio);
    }

    /// <summary>AudioTo with its arguments in a table ("volume", "time", ...), as iTweenEvent holds them.</summary>
    internal static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Audio); }

    static void Launch(GameObject target, Hashtable source, Kind kind)
    {
        Hashtable args = new Hashtable(source, StringComparer.OrdinalIgnoreCase);
        if (kind != Kind.Value)
        {
            foreach (iTween other in target.GetComponents<iTween>())
            {
                if (other.kind == kind && other.running) other.Stop();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.running = true;
        if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
        if (args.Contains("ignoretimescale")) tween.realTime = (bool)args["ignoretimescale"];
        if (args.Contains("islocal")) tween.isLocal = (bool)args["islocal"];
        if (args.Contains("easetype"))
        {
            object e = args["easetype"];
            tween.ease = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        }
        if (kind == Kind.Value)
        {
            tween.fromValue = Convert.ToSingle(args["from"]);
            tween.toValue = Convert.ToSingle(args["to"]);
        }
    }

    void Stop()
    {
        running = false;
        Destroy(this);
    }

    void Update()
    {
        if (!running) return;
        elapsed += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun) Begin();
        float t = time > 0f ? Math.Min((elapsed - delay) / time, 1f) : 1f;
        Apply(Ease(t));
        if (t >= 1f)
        {
            running = false;
            if (args.Contains("oncomplete"))
            {
                GameObject to = Target("oncompletetarget");
                to.Send((string)args["oncomplete"], args["oncompleteparams"]);
            }
            Destroy(this);
        }
    }

    void Apply(float e)
    {
        float v = fromValue + (toValue - fromValue) * e;
        switch (kind)
        {
            case Kind.Move:
                Vector3 p = Spline(points, e);
                if (isLocal) transform.localPosition = p;
                else transform.position = p;
                break;
            case Kind.Value:
                if (args.Contains("onupdate")) Target("onupdatetarget").Send((string)args["onupdate"], v);
                break;
            case Kind.Audio:
                if (source != null) source.volume = v;
                break;
        }
    }

    /// <summary>Start values are read when the delay is over, as iTween does.</summary>
    void Begin()
    {
        begun = true;
        if (kind == Kind.Move) points = MovePoints();
        if (kind == Kind.Audio) source = GetComponent<AudioSource>();
        if (source != null)
        {
            fromValue = source.volume;
            toValue = args.Contains("volume") ? Convert.ToSingle(args["volume"]) : source.volume;
        }
    }

    GameObject Target(string key)
    {
        return args[key] as GameObject ?? gameObject;
    }

    /// <summary>The points the move passes: the current position, then the path's nodes or the
    /// destination.</summary>
    Vector3[] MovePoints()
    {
        Vector3 start = isLocal ? transform.localPosition : transform.position;
        var list = new List<Vector3> { start };
        iTweenPath path = args["path"] is string name ? iTweenPath.Find(name) : null;
        if (path != null) list.AddRange(path.nodes);
        else list.Add(args["position"] is Vector3 ? (Vector3)args["position"] : start);
        return list.ToArray();
    }

    /// <summary>iTween's Catmull-Rom path through the points at fraction u (a line for two points).</summary>
    static Vector3 Spline(Vector3[] pts, float u)
    {
        int n = pts.Length - 1;
        if (n == 0) return pts[0];
        int i = Math.Min((int)Math.Floor(u * n), n - 1);
        float s = u * n - i;
        Vector3 a = i > 0 ? pts[i - 1] : pts[0] * 2f - pts[1];
        Vector3 b = pts[i], c = pts[i + 1];
        Vector3 d = i + 2 <= n ? pts[i + 2] : pts[n] * 2f - pts[n - 1];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (s * s * s) + (2f * a - 5f * b + 4f * c - d) * (s * s) + (-a + c) * s + 2f * b);
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInExpo: return t >= 1f ? 1f : MathF.Pow(2f, 10f * (t - 1f));
            default: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
        }
    }
}
