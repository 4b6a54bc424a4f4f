// Stand-in for the Unity engine: Animator (a parameter store, no playback), audio (records what plays, no
// sound), Sprite, SpriteRenderer and Camera (a simple perspective projection, no rendering).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool GetBool(string name)
        {
            bool v;
            return m_Bools.TryGetValue(name, out v) && v;
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetTrigger(string name)
        {
            // The trigger is stored as a bool and stays true until ResetTrigger, since nothing
            // here consumes it. In Unity, a transition that uses a trigger clears it.
            m_Bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            m_Bools[name] = false;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> clipsPlayedAtPoint = new List<AudioClip>();

        bool m_Playing;
        float m_PlayStartedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return m_Playing && (clip == null || Time.unscaledTime - m_PlayStartedAt < clip.length); }
        }

        public void Play()
        {
            m_Playing = true;
            m_PlayStartedAt = Time.unscaledTime;
        }

        // The delay is in samples at 44.1 kHz.
        public void Play(ulong delay)
        {
            m_Playing = true;
            m_PlayStartedAt = Time.unscaledTime + delay / 44100f;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // No sound is played and no object is made: position is ignored and the clip is only
            // recorded. Unity creates a temporary object with an AudioSource at that position.
            clipsPlayedAtPoint.Add(clip);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            // Volume is ignored too, unlike Unity, which plays the clip at that volume.
            clipsPlayedAtPoint.Add(clip);
        }
    }

    // A stand-in sprite has no texture; it can be made with new Sprite().
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public bool useOcclusionCulling { get; set; } = true;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float half = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(0.5f + local.x / (depth * half * aspect) / 2f, 0.5f + local.y / (depth * half) / 2f, local.z);
        }

        // The inverse of WorldToViewportPoint: the ray from the camera through a screen point in pixels.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float half = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2f * half * aspect, (position.y / Screen.height - 0.5f) * 2f * half, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
