/*
 * Defines an asset, created from the editor's Audio menu, that lists named audio clip entries.
 * Entries can be looked up by list position or by exact name. When a lookup has nothing to return,
 * it gives back a fresh default entry rather than failing. Reset fills the list with nine standard
 * entries whose ids run from 0 to 8.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Audio
{
    [CreateAssetMenu(menuName = "Audio/Audio Clip Group")]
    public class AudioClipGroup : ScriptableObject
    {
        public List<AudioClipReference> audioClips;

        public const string SFX_POPUP_APPEARS = "AUDIO_SFX_POPUP_APPEARS";
        public const string SFX_PRESSED_STAR = "AUDIO_SFX_PRESSED_STAR";
        public const string SFX_NOT_NOW = "AUDIO_SFX_NOT_NOW";
        public const string SFX_CONFIRM = "AUDIO_SFX_CONFIRM";
        public const string SFX_LEAVE_FEEDBACK = "AUDIO_SFX_LEAVE_FEEDBACK";
        public const string XP_CUSTOMIZE_ITEM_EQUIPPED = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
        public const string XP_AUDIO_BACK = "AUDIO_XP_AUDIO_BACK";
        public const string XP_REROLL = "AUDIO_XP_REROLL";
        public const string XP_EQUIP_PRESSED = "AUDIO_XP_EQUIP_PRESSED";

        /// <summary>
        /// An empty list gives a new default entry. An out-of-range index falls back to the first
        /// entry, so with nine entries both 12 and -1 return the entry at index 0.
        /// </summary>
        public AudioClipReference GetClipAtIndex(int i)
        {
            if (audioClips.Count <= 0) return new AudioClipReference();
            if (i >= audioClips.Count || i < 0)
                i = 0;
            return audioClips[i];
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly. If none matches, it returns a new
        /// default entry with id -1, volume 1 and no clip.
        /// </summary>
        public AudioClipReference GetClipFromName(string clipName)
        {
            for (var i = 0; i < audioClips.Count; i++)
            {
                if (audioClips[i].name == clipName)
                {
                    return audioClips[i];
                }
            }

            return new AudioClipReference();
        }

        /// <summary>
        /// Replaces any existing list. No AudioClip is assigned, so each entry's clip must be set
        /// afterwards.
        /// </summary>
        private void Reset()
        {
            var clips = new List<AudioClipReference>();
            clips.Add(new AudioClipReference(SFX_POPUP_APPEARS, 0));
            clips.Add(new AudioClipReference(SFX_PRESSED_STAR, 1));
            clips.Add(new AudioClipReference(SFX_NOT_NOW, 2));
            clips.Add(new AudioClipReference(SFX_CONFIRM, 3));
            clips.Add(new AudioClipReference(SFX_LEAVE_FEEDBACK, 4));
            clips.Add(new AudioClipReference(XP_CUSTOMIZE_ITEM_EQUIPPED, 5));
            clips.Add(new AudioClipReference(XP_AUDIO_BACK, 6));
            clips.Add(new AudioClipReference(XP_REROLL, 7));
            clips.Add(new AudioClipReference(XP_EQUIP_PRESSED, 8));
            audioClips = clips;
        }
    }

    [Serializable]
    public class AudioClipReference
    {
        /// <summary>
        /// Leaves isMain false, volume 1 and id -1. These are the values both lookups return when
        /// they find nothing.
        /// </summary>
        public AudioClipReference()
        {
        }

        /// <summary>
        /// Entries built here are marked as main but still have no clip.
        /// </summary>
        public AudioClipReference(string clipName, int clipId)
        {
            name = clipName;
            id = clipId;
            isMain = true;
        }

        public AudioClip audioClip;

        public string name;

        public bool isMain;

        public float volume = 1;

        public int id = -1;
    }
}
