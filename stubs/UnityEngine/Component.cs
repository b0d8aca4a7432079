// Stand-in for Unity's engine part: Component.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }

        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();

        public T GetComponent<T>() where T : Component => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);

        public Component GetComponent(string type)
        {
            Type t = Engine.TypeByName(type);
            return t == null ? null : go.GetComponent(t);
        }

        public T[] GetComponents<T>() where T : Component => go.GetComponents<T>();
        public T GetComponentInChildren<T>() where T : Component => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => go.InChildren(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type) => go.InChildren(type).ToArray();

        // Called once a frame after Update for components on active in-scene objects (Behaviours only while enabled).
        internal virtual void EngineTick() { }
    }
}
