// Stand-in for Unity's engine part: the host API that plays the editor's and player's part (scenes, frames, input).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        // Level index = registration order.
        public static void RegisterScene(string name, Action build)
        {
            // Registering a name again replaces its builder but keeps the name's first place in
            // the order.
            if (!Engine.scenes.ContainsKey(name)) Engine.sceneOrder.Add(name);
            Engine.scenes[name] = build;
        }

        public static void LoadFirstScene(string name) => Engine.Load(name);

        // Marks a built object and its children as a prefab asset: out of the scene, instantiated from.
        public static GameObject MakePrefab(GameObject root)
        {
            bool was = root.running;
            root.prefab = true;
            Engine.RunningChanged(root, was);
            return root;
        }

        public static void Frame() => Engine.Frame();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        /// <summary>
        /// Rounds to whole frames at the fixed 60 per second, so 2.9 seconds runs 174 frames.
        /// </summary>
        public static void RunSeconds(float unscaledSeconds) => RunFrames((int)Math.Round(unscaledSeconds * 60f));

        public static string LoadedLevelName => Engine.loadedLevel;
        public static bool QuitRequested => Engine.quitRequested;

        public static void PressButton(string name) => Input.buttons.Add(name);
        public static void PressKey(KeyCode key) => Input.keys.Add(key);
        public static void SetMouse(bool held, Vector3 position) => Input.SetMouse(held, position);

        public static void SetLayers(params string[] names) => LayerMask.layers = names;

        public static GameObject[] Objects() => Engine.objects.Where(g => g.inScene).ToArray();
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.inScene && g.name == name);
        public static T[] FindAll<T>() where T : Component => Engine.Components<T>(false).ToArray();

        internal static List<T> Active<T>() where T : Component => Engine.Components<T>(true);

        public static void Reset(string dataPath) => Engine.Reset(dataPath);
    }
}
