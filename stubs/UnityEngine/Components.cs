// Stand-in for the engine's built-in components: Camera, Renderer, AudioSource / AudioListener (no sound), Animation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The enabled camera of the scene tagged "MainCamera" (the old name of Camera.main).</summary>
        public static Camera mainCamera
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && go.activeInHierarchy && (object)camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }

        public float orthographicSize = 1f;

        /// <summary>An orthographic view of orthographicSize half-height centred on the camera, in pixels.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            return new Vector3((position.x - p.x) * pixelsPerUnit + Screen.width / 2f,
                (position.y - p.y) * pixelsPerUnit + Screen.height / 2f, position.z - p.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>A sound player without output: it keeps its clip and settings; a clip that does not loop plays for its length.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        public bool isPlaying
        {
            get { return playing && (object)clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AnimationState
    {
        public float speed = 1f;
    }

    /// <summary>Legacy animation: its clip states (none unless laid out; each with its speed) and Stop.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        internal readonly List<AnimationState> states = new List<AnimationState>();

        /// <summary>Nothing plays here: no clip runs without the engine's animation system.</summary>
        public void Stop()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return states.GetEnumerator();
        }
    }
}
