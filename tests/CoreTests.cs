using System.Collections;
using System.IO;
using Core.Audio;
using Host;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Plinko.Tests
{
    public class CoreTests : GameTest
    {
        /// <summary>
        /// Reads the mixer parameter named after the group plus "Volume", such as "MusicVolume".
        /// </summary>
        private static float Volume(AudioManager manager, string group)
        {
            manager.GetAudioMixer().GetFloat(group + "Volume", out float value);
            return value;
        }

        [Fact]
        public void AudioTurnedOffIsMutedAndReadBackOnTheNextStart()
        {
            AudioManager manager = Scene.AudioManager();
            // After one frame the manager has started and its settings file exists, with audio and
            // music both on by default.
            Engine.Frame(Engine.FrameTime);
            string file = Path.Combine(DataPath, "audio_settings.txt");
            var defaults = (Hashtable)JSON.JsonDecode(File.ReadAllText(file));
            Assert.Equal(true, defaults["audio_key"]);
            Assert.Equal(true, defaults["music_key"]);

            manager.SetAudioEnable(false, true);
            Assert.Equal(-80f, Volume(manager, "Music"));
            Assert.Equal(-80f, Volume(manager, "SFX"));

            // The reset stands for a new launch on the same data folder, so the muted state can
            // only come from the saved file.
            Engine.Reset();
            manager = Scene.AudioManager();
            Engine.Frame(Engine.FrameTime);
            Assert.False(manager.AudioEnabled);
            Assert.Equal(-80f, Volume(manager, "Music"));

            manager.SetAudioEnable(true);
            // Turning audio back on puts Music at 0 again.
            Assert.Equal(0f, Volume(manager, "Music"));
        }

        [Fact]
        public void MusicPlaysOnItsChannelUntilStopped()
        {
            AudioManager manager = Scene.AudioManager();
            Engine.Frame(Engine.FrameTime);
            manager.Play(AudioClips.BALL_BLAST_MENU_BG, (int)CHANNELS.MUSIC, 0, true, true);
            Engine.Advance(2f);
            Assert.True(manager.GetChannel((int)CHANNELS.MUSIC).GetAudioSource().isPlaying);
            manager.Stop((int)CHANNELS.MUSIC);
            Assert.False(manager.GetChannel((int)CHANNELS.MUSIC).GetAudioSource().isPlaying);
        }
    }
}
