// Stand-in for the Unity engine: scene loading over the host's build list. Scenes hold no data here.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => EngineLoop.BuildScenes.Count;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Takes a scene name or path; destroys every object not kept, then raises sceneLoaded.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            string name = Path.GetFileNameWithoutExtension(sceneName);

            foreach (GameObject go in EngineLoop.objects.Where(o => o.transform.parent == null && !o.keep).ToArray())
            {
                EngineLoop.DestroyNow(go);
            }

            active = new Scene { name = name, buildIndex = EngineLoop.BuildScenes.IndexOf(name) };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => $"Assets/Scenes/{EngineLoop.BuildScenes[buildIndex]}.unity";
    }
}
