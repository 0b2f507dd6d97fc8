/*
 * Wraps one AudioSource that Init creates and sends to one mixer group, and plays a clip on it
 * with an optional delay and a completion callback. Init must run before any other method, because
 * each one uses the source it adds. Play records the instigator that SetLooping checks, and Stop
 * clears it. Each new Play and each Stop cancels a pending callback coroutine, so only the latest
 * clip's callback fires.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Core.Audio
{
    /// <summary>
    /// One mixer channel: an AudioSource routed to a mixer group. Play replaces what is playing unless
    /// force is false; a looping clip belongs to the object that started it.
    /// </summary>
    public class AudioChannel : MonoBehaviour
    {
        /// <summary>
        /// Play's delay is counted in samples at this rate.
        /// </summary>
        private const float SAMPLE_RATE = 44100f;

        private AudioSource m_source;
        private AudioMixerGroup m_group;
        /// <summary>
        /// Channel volume. Play multiplies it by each clip's own volume, so 0.5 here and a clip at
        /// 0.8 play at 0.4.
        /// </summary>
        private float m_volume = 1f;
        private GameObject m_instigator;
        private Coroutine m_callbackRoutine;

        public void Init(AudioMixerGroup group)
        {
            m_group = group;
            m_source = gameObject.AddComponent<AudioSource>();
            m_source.outputAudioMixerGroup = group;
            m_source.playOnAwake = false;
        }

        public AudioMixerGroup GetAudioMixerGroup()
        {
            return m_group;
        }

        public AudioSource GetAudioSource()
        {
            return m_source;
        }

        public void Play(AudioClipReference clipRef, ulong delay = 0, bool force = true, bool looping = false, Action callback = null, GameObject instigator = null)
        {
            // Returns without touching the current clip when the reference or its clip is null, or
            // when force is false and something is already playing.
            if (clipRef == null || clipRef.audioClip == null || (!force && m_source.isPlaying))
            {
                return;
            }

            StopCallback();
            m_instigator = instigator;
            m_source.clip = clipRef.audioClip;
            m_source.volume = m_volume * clipRef.volume;
            m_source.loop = looping;
            // delay is counted in samples: 22050 gives 22050 / 44100 = 0.5 seconds before the clip
            // starts.
            m_source.PlayDelayed(delay / SAMPLE_RATE);

            // A looping clip never ends, so it gets no callback. The wait is the delay in seconds
            // plus the clip length.
            if (callback != null && !looping)
            {
                m_callbackRoutine = StartCoroutine(CallWhenDone(delay / SAMPLE_RATE + clipRef.audioClip.length, callback));
            }
        }

        public void PlayOneShot(AudioClipReference clip, float volume)
        {
            if (clip != null && clip.audioClip != null)
            {
                m_source.PlayOneShot(clip.audioClip, volume * clip.volume);
            }
        }

        /// <summary>
        /// Only the object that started the clip (or anyone, when none did) changes its looping.
        /// </summary>
        public void SetLooping(bool looping, GameObject instigator)
        {
            // m_instigator is null when Play was given no owner or Stop has cleared it, and then
            // any caller may change looping.
            if (m_instigator == null || m_instigator == instigator)
            {
                m_source.loop = looping;
            }
        }

        public void SetVolume(float volume)
        {
            m_volume = volume;
            // Sets the source to volume without the clip's own factor. The factor is applied again
            // on the next Play.
            m_source.volume = volume;
        }

        public void Stop()
        {
            StopCallback();
            m_source.Stop();
            m_instigator = null;
        }

        public void Pause(float time)
        {
            m_source.Pause();
        }

        public void Unpause(float time)
        {
            m_source.UnPause();
        }

        private IEnumerator CallWhenDone(float seconds, Action callback)
        {
            yield return new WaitForSeconds(seconds);
            // Cleared before the callback runs, so a Play or Stop made from inside the callback
            // finds no routine left to stop.
            m_callbackRoutine = null;
            callback();
        }

        private void StopCallback()
        {
            if (m_callbackRoutine != null)
            {
                StopCoroutine(m_callbackRoutine);
                m_callbackRoutine = null;
            }
        }
    }
}
