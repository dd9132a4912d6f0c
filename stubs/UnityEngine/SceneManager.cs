// Stands in for the engine's scene loading (Unity): a scene is what the host's builder creates.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static Scene active;

        /// <summary>
        /// Host call: builder creates and wires the objects of scene sceneBuildIndex.
        /// </summary>
        public static void Register(int sceneBuildIndex, Action builder)
        {
            builders[sceneBuildIndex] = builder;
        }

        /// <summary>
        /// Replaces every scene object with what the scene's builder creates.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            active = new Scene { buildIndex = sceneBuildIndex };
            Engine.Load(builders[sceneBuildIndex]);
        }

        public static Scene GetActiveScene()
        {
            return active;
        }
    }
}
