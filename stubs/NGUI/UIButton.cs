// Stands in for NGUI's UIButton and EventDelegate: a plain stand-in. A click (from the host) runs
// the button's onClick delegates while the button is enabled and its object active.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>Calls the target's parameterless method (public or private) by name.</summary>
    public void Execute()
    {
        if (target == null || string.IsNullOrEmpty(methodName)) return;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(methodName, flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
            {
                m.Invoke(target, null);
                return;
            }
        }
        throw new MissingMethodException(target.GetType().Name, methodName);
    }

    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null) d.Execute();
        }
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mIsEnabled = true;

    public new bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

    /// <summary>Host API: a tap on the button.</summary>
    public void Click()
    {
        if (isEnabled && gameObject.activeInHierarchy) EventDelegate.Execute(onClick);
    }
}
