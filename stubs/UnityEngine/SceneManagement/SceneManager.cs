// Stand-in for Unity's engine (UnityEngine.SceneManagement): scenes are built by the host's code,
// registered under their build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        /// <summary>The host registers the code that builds the scene at this build index.</summary>
        public static void Register(int buildIndex, Action build) { scenes[buildIndex] = build; }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (!scenes.TryGetValue(sceneBuildIndex, out Action build))
                throw new ArgumentException("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not registered");
            Debug.Log("Loading scene " + sceneBuildIndex);
            Engine.LoadScene(build);
        }

        /// <summary>The scene loads on a later frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            Engine.Later(() =>
            {
                LoadScene(sceneBuildIndex);
                operation.isDone = true;
            });
            return operation;
        }
    }
}
