// Stands in for the Android social plug-in's event plumbing (CEvent, DataEventHandlerFunction,
// EventDispatcherBase, Singleton<T>): a plain stand-in. Listeners are kept per event name and
// called in the order they were added.
using System.Collections.Generic;

public class CEvent
{
    public object data { get; private set; }

    internal CEvent(object data)
    {
        this.data = data;
    }
}

public delegate void DataEventHandlerFunction(CEvent e);

public class EventDispatcherBase
{
    readonly Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

    public void addEventListener(string eventName, DataEventHandlerFunction handler)
    {
        if (!listeners.ContainsKey(eventName)) listeners[eventName] = new List<DataEventHandlerFunction>();
        listeners[eventName].Add(handler);
    }

    public void removeEventListener(string eventName, DataEventHandlerFunction handler)
    {
        if (listeners.ContainsKey(eventName)) listeners[eventName].Remove(handler);
    }

    /// <summary>Calls the listeners of that event (a listener may remove itself meanwhile).</summary>
    internal void dispatch(string eventName, object data = null)
    {
        if (!listeners.ContainsKey(eventName)) return;
        CEvent e = new CEvent(data);
        foreach (DataEventHandlerFunction handler in listeners[eventName].ToArray()) handler(e);
    }
}

public class Singleton<T> : EventDispatcherBase where T : Singleton<T>, new()
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null) _instance = new T();
            return _instance;
        }
    }
}
