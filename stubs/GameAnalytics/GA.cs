// Stands in for the GameAnalytics plug-in (GA, GA_Queue): a plain stand-in. Design events are
// queued; GA_Queue.ForceSubmit writes each queued event as one line to stdout and empties the queue.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GA
{
    public static readonly GA_API API = new GA_API();
}

public class GA_API
{
    public readonly GA_Design Design = new GA_Design();

    internal GA_API() { }
}

public class GA_Design
{
    internal GA_Design() { }

    public void NewEvent(string eventName, float? eventValue, Vector3 trackPosition)
    {
        NewEvent(eventName, eventValue, trackPosition.x, trackPosition.y, trackPosition.z);
    }

    public void NewEvent(string eventName, Vector3 trackPosition)
    {
        NewEvent(eventName, null, trackPosition.x, trackPosition.y, trackPosition.z);
    }

    public void NewEvent(string eventName, float? eventValue, float x, float y, float z)
    {
        GA_Queue.Add(eventName, eventValue, string.Format(CultureInfo.InvariantCulture, " x={0} y={1} z={2}", x, y, z));
    }

    public void NewEvent(string eventName, float x, float y, float z)
    {
        NewEvent(eventName, null, x, y, z);
    }

    public void NewEvent(string eventName, float eventValue)
    {
        GA_Queue.Add(eventName, eventValue, "");
    }

    public void NewEvent(string eventName)
    {
        GA_Queue.Add(eventName, null, "");
    }
}

public static class GA_Queue
{
    static readonly List<string> queue = new List<string>();

    internal static void Add(string eventName, float? value, string position)
    {
        string v = value.HasValue ? " value=" + value.Value.ToString(CultureInfo.InvariantCulture) : "";
        queue.Add("GA design event_id=\"" + eventName + "\"" + v + position);
    }

    /// <summary>Sends (writes out) every queued event and empties the queue.</summary>
    public static void ForceSubmit()
    {
        foreach (string line in queue) System.Console.WriteLine(line);
        queue.Clear();
    }
}
