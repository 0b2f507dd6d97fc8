/*
 * Holds one AudioClipReference per sound. Each is loaded from Resources when the class is first
 * used, because every static field runs its Clip call as the type initialises. A name with no
 * matching asset still yields a reference, but its audioClip is null, and AudioChannel's Play and
 * PlayOneShot then play nothing for it. The enum and the constant after it give fixed indexes for
 * mixer channels and a bus.
 */
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// The clips the game plays by name. Each clip is loaded from Resources/Audio/&lt;name&gt;.
    /// </summary>
    public static class AudioClips
    {
        /// <summary>
        /// The string, not the field name, picks the asset: this field loads
        /// Resources/Audio/BALL_BLAST_MENU_BG, and a changed string loads a different file.
        /// </summary>
        public static AudioClipReference BALL_BLAST_MENU_BG = Clip("BALL_BLAST_MENU_BG");
        public static AudioClipReference B_BUCKET_APPEARS = Clip("B_BUCKET_APPEARS");
        public static AudioClipReference INGAME_BALL_IN = Clip("INGAME_BALL_IN");
        public static AudioClipReference INGAME_BALL_IN_LONG = Clip("INGAME_BALL_IN_LONG");
        public static AudioClipReference INGAME_BALL_OUT = Clip("INGAME_BALL_OUT");
        public static AudioClipReference INGAME_BALL_WALL = Clip("INGAME_BALL_WALL");
        public static AudioClipReference INGAME_BALL_WALL_2 = Clip("INGAME_BALL_WALL_2");
        public static AudioClipReference INGAME_BALL_WALL_3 = Clip("INGAME_BALL_WALL_3");
        public static AudioClipReference INGAME_BALL_WALL_4 = Clip("INGAME_BALL_WALL_4");
        public static AudioClipReference INGAME_PEGS_ADVANCE = Clip("INGAME_PEGS_ADVANCE");
        public static AudioClipReference INGAME_YOULOSE = Clip("INGAME_YOULOSE");
        public static AudioClipReference INGAME_YOUWIN = Clip("INGAME_YOUWIN");
        public static AudioClipReference MENU_BACK = Clip("MENU_BACK");
        public static AudioClipReference MENU_SELECT = Clip("MENU_SELECT");
        public static AudioClipReference MENU_START = Clip("MENU_START");
        public static AudioClipReference MENU_TOGGLE_OFF = Clip("MENU_TOGGLE_OFF");
        public static AudioClipReference MENU_TOGGLE_ON = Clip("MENU_TOGGLE_ON");
        public static AudioClipReference PEG_SHRINK_HIT = Clip("PEG_SHRINK_HIT");
        public static AudioClipReference PEG_SNAIL_HIT = Clip("PEG_SNAIL_HIT");
        public static AudioClipReference PEG_SPINNING_HIT = Clip("PEG_SPINNING_HIT");
        public static AudioClipReference PEG_SPINNING_LOOP = Clip("PEG_SPINNING_LOOP");
        public static AudioClipReference POWERUP_BUTTON_PRESSED = Clip("POWERUP_BUTTON_PRESSED");
        public static AudioClipReference POWERUP_RANDOMISER_MOVE = Clip("POWERUP_RANDOMISER_MOVE");
        public static AudioClipReference POWERUP_SPINNER_SELECTED = Clip("POWERUP_SPINNER_SELECTED");
        public static AudioClipReference P_BOMB_HITANDEXPLODE = Clip("P_BOMB_HITANDEXPLODE");
        public static AudioClipReference P_BUMPER_EQUIPPED = Clip("P_BUMPER_EQUIPPED");
        public static AudioClipReference P_NOBUDGE_EQUIPPED = Clip("P_NOBUDGE_EQUIPPED");
        public static AudioClipReference P_NOBUDGE_PEGJAMMED = Clip("P_NOBUDGE_PEGJAMMED");
        public static AudioClipReference P_XLBASKET_EQUIPPED = Clip("P_XLBASKET_EQUIPPED");

        private static AudioClipReference Clip(string name)
        {
            // Builds the reference with the name and a second argument of 0.
            AudioClipReference clip = new AudioClipReference(name, 0);
            // Resources.Load returns null when no AudioClip is at that path, so a missing asset
            // gives a reference whose clip is null, not an exception.
            clip.audioClip = Resources.Load<AudioClip>("Audio/" + name);
            return clip;
        }
    }

    /// <summary>
    /// The mixer's channels by index, in the order of the groups in the mixer.
    /// </summary>
    public enum CHANNELS
    {
        /// <summary>
        /// Only these two indexes are named. Because the values follow the group order in the
        /// mixer, reordering the mixer's groups changes which group each one selects.
        /// </summary>
        MUSIC = 1,
        UI = 4
    }

    public static class AudioBusses
    {
        /// <summary>
        /// Declared const, so its value is copied into calling code when that code compiles; a
        /// changed value needs the callers rebuilt.
        /// </summary>
        public const int VOICE = 6;
    }
}
