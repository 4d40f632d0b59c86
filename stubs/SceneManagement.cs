// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders that the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static string _pending;

        /// <summary>The name of the scene loaded last.</summary>
        public static string ActiveScene { get; private set; }

        /// <summary>For the host: the builder that makes the scene's objects when it loads.</summary>
        public static void Register(string sceneName, Action builder) { _builders[sceneName] = builder; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!_builders.ContainsKey(sceneName))
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
            else
                _pending = sceneName;
        }

        internal static void EndFrame()
        {
            if (_pending == null)
                return;
            var sceneName = _pending;
            _pending = null;
            // Every root object not kept by DontDestroyOnLoad goes with the old scene.
            foreach (var root in Engine.objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList())
                Engine.DestroyNow(root);
            ActiveScene = sceneName;
            Engine.Build(_builders[sceneName]);
        }

        internal static void Reset()
        {
            _pending = null;
            ActiveScene = null;
        }
    }
}
