// Stand-in for Unity's engine part: GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true, prefab;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored, unlike Unity, which gives an error for a tag not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    if (!t.go.activeSelf) return false;
                return true;
            }
        }

        // Alive and not part of a prefab asset.
        internal bool inScene => InScene(false);

        // Active and in the scene: gets messages, Update and physics.
        internal bool running => InScene(true);

        bool InScene(bool active)
        {
            if (destroyed) return false;
            for (var t = transform; t != null; t = t.parentT)
                if (t.go.prefab || active && !t.go.activeSelf) return false;
            return true;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool was = running;
            activeSelf = value;
            Engine.RunningChanged(this, was);
        }

        public Renderer renderer => GetComponent<Renderer>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() where T : Component
        {
            var all = InChildren(typeof(T));
            return all.Count > 0 ? (T)all[0] : null;
        }

        // Depth first, this object included, inactive objects skipped.
        internal List<Component> InChildren(Type type)
        {
            var found = new List<Component>();
            if (activeInHierarchy) Collect(this, type, found);
            return found;
        }

        static void Collect(GameObject g, Type type, List<Component> found)
        {
            if (!g.activeSelf) return;
            foreach (var c in g.components)
                if (type.IsInstanceOfType(c)) found.Add(c);
            foreach (var child in g.transform.children) Collect(child.go, type, found);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Wake(mb);
            return c;
        }

        public Component AddComponent(string className)
        {
            Type t = Engine.TypeByName(className);
            if (t != null) return AddComponent(t);
            Debug.LogError("AddComponent asking for invalid component name '" + className + "'");
            return null;
        }

        // SendMessage: the method named `message` on every script of this object.
        internal void Send(string message, object arg = null)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) Engine.Call(mb, message, arg);
        }
    }
}
