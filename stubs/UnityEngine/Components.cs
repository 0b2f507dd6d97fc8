// Stand-in for the Unity engine: Camera, Canvas, CanvasGroup, renderers, AudioSource and
// Animator. Nothing is drawn or heard; the Animator plays named states whose length and
// events come from the game's data (Resources/Animations.json).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The Animator's state time moves only in Engine's Update pass, and each event fires by
    /// SendMessage once its time is crossed, so events at time zero fire inside Play itself.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera that FindObjectOfType returns counts here, with no tag check, unlike Unity,
        /// which gives the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        public float orthographicSize { get; set; } = 5f;
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class SpriteRenderer : Component { }

    /// <summary>
    /// Plays silently: a clip "plays" for its length in game time.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private float m_endTime = -1;
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying => m_endTime >= 0 && (loop || Time.time < m_endTime);

        public void Play() => m_endTime = Time.time + (clip != null ? clip.length : 0f);
        public void PlayDelayed(float delay) => m_endTime = Time.time + delay + (clip != null ? clip.length : 0f);
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
        public void Stop() => m_endTime = -1;
        /// <summary>
        /// Pause drops the play position and UnPause starts the clip over for its full length,
        /// unlike Unity, which resumes from where it paused.
        /// </summary>
        public void Pause() => m_endTime = -1;
        public void UnPause() => Play();

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private sealed class StateData
        {
            public float length;
            public bool loop;
            public List<(float time, string function, string parameter)> events = new List<(float, string, string)>();
        }

        private static Dictionary<string, StateData> s_states;
        private StateData m_data;
        private float m_time;

        private static StateData Data(string state)
        {
            if (s_states == null)
            {
                s_states = new Dictionary<string, StateData>();
                string file = Path.Combine(Resources.Folder, "Animations.json");
                if (File.Exists(file))
                    foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                    {
                        var d = new StateData { length = p.Value.Value<float?>("length") ?? 0f, loop = p.Value.Value<bool?>("loop") ?? false };
                        var events = p.Value["events"] as JArray;
                        if (events != null)
                            foreach (JToken e in events) d.events.Add((e.Value<float>("time"), e.Value<string>("function"), e.Value<string>("parameter")));
                        s_states[p.Name] = d;
                    }
            }
            return s_states.TryGetValue(state, out StateData data) ? data : new StateData();
        }

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_data = Data(stateName);
            float before = m_time;
            m_time = normalizedTime * m_data.length;
            if (normalizedTime <= 0f) FireEvents(-1f, m_time);
            else FireEvents(Math.Min(before, m_time), m_time);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            length = m_data?.length ?? 0f,
            loop = m_data?.loop ?? false,
        };

        internal override void EngineUpdate()
        {
            if (m_data == null || (m_time >= m_data.length && !m_data.loop)) return;
            float before = m_time;
            m_time += Time.deltaTime;
            FireEvents(before, Math.Min(m_time, m_data.length));
            if (m_data.loop && m_data.length > 0 && m_time >= m_data.length)
            {
                m_time -= m_data.length;
                FireEvents(-1f, m_time);
            }
        }

        private void FireEvents(float from, float to)
        {
            foreach (var e in m_data.events)
                if (e.time > from && e.time <= to && gameObject != null && !m_destroyed)
                    gameObject.SendMessage(e.function, e.parameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
