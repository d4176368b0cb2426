// Stand-in for the Unity engine, not the real engine: audio sources that play for their clip's
// length in real time, clips read from wav headers, particle systems that stop after their
// duration, sprite renderers and an orthographic camera. Nothing is drawn or heard.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28), at = 12, size = 0;
            while (at + 8 <= wav.Length)
            {
                size = BitConverter.ToInt32(wav, at + 4);
                if (System.Text.Encoding.ASCII.GetString(wav, at, 4) == "data") break;
                at += 8 + size;
            }
            return new AudioClip { name = name, length = byteRate > 0 ? (float)size / byteRate : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool mute;
        bool playing;
        float startedAt;

        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.unscaledTime; }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        internal override void EngineDisable(bool deactivated) => playing = false;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool playOnAwake = true;
        float elapsed = -1;

        public bool isPlaying => elapsed >= 0;
        public void Play() => elapsed = 0;
        public void Stop() => elapsed = -1;

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable(bool deactivated) => elapsed = -1;

        internal override void EngineUpdate()
        {
            if (elapsed < 0) return;
            elapsed += Time.deltaTime;
            if (elapsed < duration) return;
            elapsed = -1;
            // Unity sends OnParticleSystemStopped only when the system's stop action is set to
            // Callback; here it is sent whenever the duration runs out, with no such setting.
            Engine.SendToObject(gameObject, "OnParticleSystemStopped", null);
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Host.Objects().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>Maps a world point to pixels on a 1920x1080 screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = 1080 / (2 * orthographicSize);
            Vector3 d = position - transform.position;
            return new Vector3(960 + d.x * pixelsPerUnit, 540 + d.y * pixelsPerUnit, d.z);
        }
    }
}
