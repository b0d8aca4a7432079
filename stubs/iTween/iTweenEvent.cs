// Stands in for iTween's event component (iTweenEvent): a plain stand-in that holds one tween's
// type and values, as set in the inspector, and starts that tween on its own object on Play().
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
    public enum TweenType { MoveTo, AudioTo }

    /// <summary>One inspector value.</summary>
    [Serializable]
    internal class Entry
    {
        public string key;
        public string text;
        public float number;
        public bool flag;
        public Vector3 vector;
        public int kind; // 0 number, 1 bool, 2 Vector3, 3 text
    }

    public TweenType type = TweenType.MoveTo;
    [SerializeField] List<Entry> values = new List<Entry>();

    /// <summary>Sets one of the tween's values: a string (also for enum names such as easetype), a
    /// number, a bool or a Vector3.</summary>
    public void SetValue(string key, object value)
    {
        values.RemoveAll(e => string.Equals(e.key, key, StringComparison.OrdinalIgnoreCase));
        Entry entry = new Entry { key = key };
        if (value is bool) { entry.kind = 1; entry.flag = (bool)value; }
        else if (value is Vector3) { entry.kind = 2; entry.vector = (Vector3)value; }
        else if (value is string || value is Enum) { entry.kind = 3; entry.text = value.ToString(); }
        else { entry.kind = 0; entry.number = Convert.ToSingle(value); }
        values.Add(entry);
    }

    public void Play()
    {
        Hashtable args = new Hashtable();
        foreach (Entry e in values)
        {
            args[e.key] = e.kind == 1 ? e.flag : e.kind == 2 ? e.vector : e.kind == 3 ? (object)e.text : e.number;
        }
        switch (type)
        {
            case TweenType.MoveTo: iTween.MoveTo(gameObject, args); break;
            case TweenType.AudioTo: iTween.AudioTo(gameObject, args); break;
        }
    }
}
