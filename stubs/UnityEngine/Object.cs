// Stand-in for Unity's engine part: Object (lifetime, null comparison, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        internal bool destroyed;

        public Object() { }

        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : objName;
            set { if (this is Component c && c.go != null) c.go.name = value; else objName = value; }
        }

        /// <summary>
        /// The setter is internal here, so scripts cannot assign hideFlags, while Unity's hideFlags
        /// can be set from any code.
        /// </summary>
        public HideFlags hideFlags { get; internal set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original) => Clone(original, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, (position, rotation));

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        // At the end of the frame, or after t seconds of scaled time.
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.destroyQueue.Add((obj, t > 0f ? Time.time + t : float.NegativeInfinity));
        }

        static Object Clone(Object original, (Vector3, Quaternion)? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                var copy = (GameObject)Clone(comp.go, pose);
                return copy.components[comp.go.components.IndexOf(comp)];
            }
            // An Object that is neither a GameObject nor a Component, such as a Material or a
            // Mesh, is copied member by member and keeps its name here. Its reference fields, such
            // as a material's vector table, stay shared with the original. Unity makes an
            // independent copy and names it with "(Clone)".
            if (!(original is GameObject src)) return (Object)original.MemberwiseClone();

            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component from && !(from is Transform))
                {
                    // Scripts: their public and [SerializeField] fields; engine components: every field.
                    CopyFields(from, kv.Value, typeof(Component), !(from is MonoBehaviour), map, 0);
                    if (from is Behaviour b) ((Behaviour)kv.Value).isEnabled = b.isEnabled;
                }
            Transform t = root.transform;
            t.localPosition = pose?.Item1 ?? src.transform.position;
            t.localRotation = pose?.Item2 ?? src.transform.rotation;
            Engine.Activate(root);
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf, hideFlags = src.hideFlags };
            map[src] = g;
            Transform from = src.transform, to = g.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (parent != null) { to.parentT = parent; parent.children.Add(to); }
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in from.children) CopyTree(child.go, to, map);
            return g;
        }

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The fields declared below `top` (every one, or only the serialized ones), copied by TryCopy's rule.
        static void CopyFields(object from, object to, Type top, bool every, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != top; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if ((every || Serialized(f)) && TryCopy(f.GetValue(from), map, depth, out object v)) f.SetValue(to, v);
        }

        static bool Serialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !f.IsLiteral;

        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = v;
            if (v == null || v is string) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) copy = mapped;
                return true;
            }
            Type t = v.GetType();
            if (t.IsValueType) return true;
            if (depth > 8) return false;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCopy(a.GetValue(i), map, depth + 1, out object e)) na.SetValue(e, i);
                copy = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                    nl.Add(TryCopy(item, map, depth + 1, out object e) ? e : null);
                copy = nl;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, typeof(object), false, map, depth + 1);
                copy = n;
                return true;
            }
            return false;
        }
    }
}
