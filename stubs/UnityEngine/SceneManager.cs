// Stand-in for Unity's SceneManager: the host registers each scene with the code that builds it; a
// load takes effect at the end of the frame and keeps only the DontDestroyOnLoad objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<(string name, int index, Action build)> scenes = new List<(string, int, Action)>();
        private static (string name, int index, Action build)? pending;

        public static void AddScene(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.name == name || s.index == buildIndex);
            scenes.Add((name, buildIndex, build));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            pending = scenes.First(s => s.index == sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            pending = scenes.First(s => s.name == sceneName);
        }

        /// <summary>
        /// Destroys every object but the kept ones, builds the scene with no messages sent, then
        /// wakes what is active in creation order.
        /// </summary>
        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            var scene = pending.Value;
            pending = null;
            foreach (var go in PlayerLoop.objects.Where(o => !o.destroyed && o.transform.parent == null && !o.persistent).ToArray())
            {
                PlayerLoop.DestroyNow(go);
            }
            PlayerLoop.DestroyPending();
            int first = PlayerLoop.objects.Count;
            PlayerLoop.suspended++;
            try
            {
                scene.build();
            }
            finally
            {
                PlayerLoop.suspended--;
            }
            foreach (var go in PlayerLoop.objects.Skip(first).Where(o => o.transform.parent == null && o.activeSelf).ToArray())
            {
                PlayerLoop.Activate(go);
            }
        }
    }
}
