// Stand-in for UnityEngine.Application: scene loads through the host's scene builders, OpenURL and Quit recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        internal static readonly List<string> levels = new List<string>();
        internal static bool quit;
        internal static readonly List<string> openedUrls = new List<string>();
        static string levelName = "";

        public static bool runInBackground;

        public static string loadedLevelName
        {
            get { return levelName; }
        }

        /// <summary>Loads the scene at the end of the frame when the game asks (at once when the host asks between frames).</summary>
        public static void LoadLevel(string name)
        {
            if (Engine.inFrame || Engine.callDepth > 0)
            {
                Engine.pendingLevel = name;
                Engine.pendingLevelOp = null;
            }
            else
                LoadNow(name);
        }

        /// <summary>Loads the scene at the end of the frame; the operation is done from the next frame on.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.pendingLevel = name;
            Engine.pendingLevelOp = op;
            return op;
        }

        /// <summary>Destroys the scene's objects not kept by DontDestroyOnLoad, lets the host lay out the
        /// new scene, then sends OnLevelWasLoaded to every object.</summary>
        internal static void LoadNow(string name)
        {
            Engine.UnloadScene();
            if (!levels.Contains(name))
                levels.Add(name);
            levelName = name;
            System.Action layout;
            if (Host.scenes.TryGetValue(name, out layout))
            {
                Host.BeginLayout();
                layout();
                Host.EndLayout();
            }
            Engine.SendToScene("OnLevelWasLoaded", levels.IndexOf(name));
        }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
        }

        public static void Quit()
        {
            quit = true;
        }

        internal static void Reset()
        {
            levels.Clear();
            openedUrls.Clear();
            quit = false;
            levelName = "";
            runInBackground = false;
        }
    }
}
