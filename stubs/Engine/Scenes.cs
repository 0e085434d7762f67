// Unity engine stand-in: scene loading. A load takes a few frames; then what DontDestroyOnLoad did not keep is
// destroyed and the builder the host registered for the scene's name creates the new scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private const int LoadFrames = 3;
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static (string name, AsyncOperation op, int frames)? _loading;

        /// <summary>Stand-in only: what the host does for a scene: creates its objects.</summary>
        public static void Register(string name, Action builder) => Builders[name] = builder;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Builders.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            _loading = (sceneName, op, 0);
            return op;
        }

        /// <summary>Called by the frame loop.</summary>
        internal static void Step()
        {
            if (_loading == null)
                return;
            var (name, op, frames) = _loading.Value;
            frames++;
            op.progress = frames >= LoadFrames ? 0.9f : 0.9f * frames / LoadFrames;
            _loading = (name, op, frames);
            if (frames <= LoadFrames)
                return;
            _loading = null;
            Engine.UnloadScene();
            Builders[name]();
            op.Complete();
        }

        internal static void Reset() => _loading = null;
    }
}
