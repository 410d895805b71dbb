// Stand-in for the engine's player, driven by the host (the example program and the tests): scene and prefab
// layout, the frame loop, devices.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Destroys every object and clears scenes, prefabs, prefs, time and keys: for test isolation.</summary>
        public static void Reset()
        {
            Engine.Reset();
            scenes.Clear();
            Resources.Reset();
            Application.Reset();
            PlayerPrefs.File = null;
            Time.Reset();
            Input.Reset();
        }

        /// <summary>Objects created from here to EndLayout get no message until EndLayout.</summary>
        public static void BeginLayout()
        {
            Engine.layingOut = true;
        }

        /// <summary>Sends Awake, then OnEnable, to each laid-out behaviour of an active object, as after a scene load.</summary>
        public static void EndLayout()
        {
            Engine.EndLayout();
        }

        /// <summary>Marks the hierarchy as an asset: not in the scene, never updated or found; Resources.Load returns it.</summary>
        public static void RegisterPrefab(string resourcesPath, GameObject root)
        {
            Engine.MakeAsset(root);
            Resources.prefabs[resourcesPath] = root;
        }

        /// <summary>Application.LoadLevel(name) runs the layout between BeginLayout and EndLayout.</summary>
        public static void RegisterScene(string name, Action layout)
        {
            scenes[name] = layout;
            if (!Application.levels.Contains(name))
                Application.levels.Add(name);
        }

        /// <summary>One frame: fixed steps, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step(float seconds)
        {
            Engine.Step(seconds);
        }

        /// <summary>Frames of the given step until that much real time has passed or the game quit.</summary>
        public static void Run(float seconds, float step = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / step - 1e-4);
            for (int i = 0; i < frames && !HasQuit; i++)
                Step(step);
        }

        /// <summary>The PlayerPrefs file (null: memory only); read on first use, written on each change.</summary>
        public static string PrefsFile
        {
            get { return PlayerPrefs.File; }
            set { PlayerPrefs.File = value; }
        }

        /// <summary>The key goes down and up during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.pressedNext.Add(key);
        }

        /// <summary>Sends OnApplicationPause(paused) to every object, as when the app goes to or from the background.</summary>
        public static void Pause(bool paused)
        {
            Engine.SendToScene("OnApplicationPause", paused);
        }

        /// <summary>The project's layer collision settings: colliders on these two layers never meet.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            PhysicsWorld.ignoredLayerPairs.Add(PhysicsWorld.LayerPair(layer1, layer2));
        }

        public static bool HasQuit
        {
            get { return Application.quit; }
        }

        public static List<string> OpenedUrls
        {
            get { return Application.openedUrls; }
        }

        /// <summary>Exceptions thrown by the game's messages and coroutines (the engine logs them and goes on).</summary>
        public static List<Exception> Exceptions
        {
            get { return Engine.exceptions; }
        }
    }
}
