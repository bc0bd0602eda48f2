// Stand-in for Unity's scene management: a scene is built from the table the host registers
// (scene name -> the components at its root), and loading one destroys the objects of the last.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public bool isLoaded
        {
            get { return name != null; }
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, (Type[] roots, Action<Component[]> configure)> scenes = new Dictionary<string, (Type[], Action<Component[]>)>();
        private static Scene active = new Scene("");
        private static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Registers a scene: one root object for each component type, in order; configure sets
        /// what the scene file would hold before the components wake.
        /// </summary>
        public static void RegisterScene(string name, Type[] rootComponents, Action<Component[]> configure = null)
        {
            scenes[name] = (rootComponents, configure);
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>Loads the scene at the end of the current frame, as Unity does.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            }
            pending = sceneName;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName);
        }

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            string name = pending;
            pending = null;
            FrameLoop.DestroyScene();
            active = new Scene(name);
            Time.timeSinceLevelLoad = 0f;
            var roots = new List<GameObject>();
            var components = new List<Component>();
            foreach (Type type in scenes[name].roots)
            {
                var go = new GameObject(type.Name, true) { placeholder = true, activeSelfState = false };
                components.Add(Lifecycle.AddComponent(go, type, false));
                roots.Add(go);
            }
            Placeholders.sceneRoots = components;
            foreach (Component c in components)
            {
                Placeholders.Fill(c, 0);
            }
            scenes[name].configure?.Invoke(components.ToArray());
            foreach (GameObject go in roots)
            {
                go.activeSelfState = true;
            }
            Lifecycle.Activate(roots.SelectMany(go => Hierarchy.Walk(go, false)).ToList());
            Placeholders.sceneRoots = new List<Component>();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
