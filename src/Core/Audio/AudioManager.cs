/*
 * Plays audio through one AudioChannel per mixer group and switches mixer snapshots from three
 * enable flags that are saved as JSON. Start first builds the channels from the mixer's groups and
 * collects the ones whose group names appear in m_oneShotGroups into a round-robin one-shot pool.
 * It then loads the saved flags, which applies a snapshot. Play, PlayOneShot and Stop send a
 * channel index to its channel, and indexes outside m_channels fall back to the pool or to
 * AudioSource.PlayClipAtPoint. m_channels is only created in Start, so channel calls depend on
 * Start having run.
 */
using System.IO;
using System.Collections.Generic;
using Core.Utils;
using Core.Debugging;
using UnityEngine;
using UnityEngine.Audio;

namespace Core.Audio
{
	public class AudioManager : MonoSingleton<AudioManager>
	{
		/// <summary>
		/// -1 fails every range check, so Play sends it to PlayClipAtPoint and PlayOneShot sends it
		/// to the one-shot pool. The other constants are plain indexes into m_channels, so they
		/// only match their groups if the mixer returns its groups in that order.
		/// </summary>
		public const int CHANNEL_ONESHOT = -1;
		public const int CHANNEL_MASTER = 0;
		public const int CHANNEL_MUSIC = 1;
		public const int CHANNEL_SFX = 2;
		/// <summary>
		/// The file lives under Application.persistentDataPath, and the three keys below name the
		/// flags inside its JSON object.
		/// </summary>
		private const string SAVE_FILE = "audio_settings.txt";
		private const string SFX_KEY = "sfx_key";
		private const string MUSIC_KEY = "music_key";
		private const string AUDIO_KEY = "audio_key";

		public bool AudioEnabled { get { return m_audioEnabled; } }
		public bool MusicEnabled { get { return m_musicEnabled; } }
		public bool SFXEnabled { get { return m_sfxEnabled; } }

		[SerializeField]
		private AudioClipGroup m_audioClips;
		[SerializeField]
		private AudioMixer m_audioMixer;
		[SerializeField]
		private AudioMixerSnapshot m_allSnapshot;
		[SerializeField]
		private AudioMixerSnapshot m_noneSnapshot;
		[SerializeField]
		private AudioMixerSnapshot m_musicSnapshot;
		[SerializeField]
		private AudioMixerSnapshot m_sfxSnapshot;
		[SerializeField]
		private AudioMixerGroup[] m_oneShotGroups;

		private List<AudioChannel> m_channels;
		private List<AudioChannel> m_oneShotChannels;
		private bool m_sfxEnabled = true;
		private bool m_musicEnabled = true;
		private bool m_audioEnabled = true;
		private float m_musicPausePosition;
		/// <summary>
		/// Position of the next channel to use in m_oneShotChannels; it wraps back to 0 after the
		/// last one.
		/// </summary>
		private int m_oneShotIndex = 0;

		#region ENABLE/DISABLE
		public void SetAudioEnable(bool enable, bool save = false)
		{
			m_audioEnabled = enable;
			UpdateChannels();
			if(save)
			{
				WriteAudioSettingsToFile();
			}
		}
		
		public void SetSFXEnable(bool enable, bool save = false)
		{
			m_sfxEnabled = enable;
			UpdateChannels();
			if(save)
			{
				WriteAudioSettingsToFile();
			}
		}

		public void SetMusicEnable(bool enable, bool save = false)
		{
			m_musicEnabled = enable;
			UpdateChannels();
			if(save)
			{
				WriteAudioSettingsToFile();
			}
		}
		
		/// <summary>
		/// Picks one of four snapshots from the flags and switches to it instantly, with a
		/// transition time of 0. When audio is disabled the none snapshot wins whatever the music
		/// and SFX flags are. For example, music on and SFX off selects m_musicSnapshot.
		/// </summary>
		public void UpdateChannels()
		{
			if(m_audioEnabled)
			{
				if(m_musicEnabled && m_sfxEnabled)
				{
					m_allSnapshot.TransitionTo(0f);
				}
				else if(m_musicEnabled && !m_sfxEnabled)
				{
					m_musicSnapshot.TransitionTo(0f);
				}
				else if(!m_musicEnabled && m_sfxEnabled)
				{
					m_sfxSnapshot.TransitionTo(0f);
				}
				else
				{
					m_noneSnapshot.TransitionTo(0f);
				}
			}
			else
			{
				m_noneSnapshot.TransitionTo(0f);
			}
		}
		#endregion
		
		#region AUDIO CHANNELS
		private void Start()
		{
			// Channels must exist before the settings load, because loading applies a snapshot and
			// the channels share the mixer.
			PopulateChannels();
			ReadAudioSettingsFromFile();
		}
				
		protected override void Init ()
		{
			
		}

		private void PopulateChannels()
		{
			m_channels = new List<AudioChannel>();

			// An empty substring matches every group in the mixer, so each group gets a channel at
			// the index it is returned in.
			AudioMixerGroup[]  allChannels = m_audioMixer.FindMatchingGroups(string.Empty);

			for(int i = 0; i < allChannels.Length; i++)
			{
				string channelName = string.Format("{0} Channel ({1})", allChannels[i].name, i);
				GameObject channel = new GameObject(channelName);
				AudioChannel audioChannel = channel.AddComponent<AudioChannel>();
				// Parenting keeps the channel objects under the manager, so they share its
				// lifetime.
				audioChannel.transform.SetParent(transform);

				audioChannel.Init(allChannels[i]);

				m_channels.Add(audioChannel);
			}

			CreateOneShotChannels();
		}

		private void CreateOneShotChannels()
		{
			// With no one-shot groups configured, m_oneShotChannels stays null, and PlayOneShot
			// checks for that before using the pool.
			if(m_oneShotGroups.Length > 0)
			{
				//Create list of channels to be used as oneshot
				m_oneShotChannels = new List<AudioChannel>();
				for(int i = 0; i < m_channels.Count; i++)
				{	
					for(int j = 0; j < m_oneShotGroups.Length; j++)
					{
						// The nested loop adds a channel once for each matching name, so a name
						// listed twice puts that channel in the pool twice.
						if(m_oneShotGroups[j].name == m_channels[i].GetAudioMixerGroup().name)
						{
							m_oneShotChannels.Add(m_channels[i]);
						}
					}
				}
			}
		}
		#endregion
		
		#region PLAY
		public void SetLooping(int channel, bool looping, GameObject instigator = null)
		{
			// The index is used without a range check, so it must be a valid index into
			// m_channels. The same holds for GetChannel, PauseChannel and UnpauseChannel.
			m_channels[channel].SetLooping(looping, instigator);
		}


		public void Play(string clipName, int channel = CHANNEL_MASTER, ulong delay = 0, bool force = true, bool looping = false, System.Action callback = null, GameObject instigator = null)
		{
			Play(m_audioClips.GetClipFromName(clipName), channel, delay, force, looping, callback, instigator);
		}

		public void Play(AudioClipReference clipRef, int channel = CHANNEL_MASTER, ulong delay = 0, bool force = true, bool looping = false, System.Action callback = null, GameObject instigator = null)
		{
			if(channel >= 0 && channel < m_channels.Count)
			{
				m_channels[channel].Play(clipRef, delay, force, looping, callback, instigator);
			}
			else
			{
				// The fallback plays the clip once at the manager's position and ignores delay,
				// force, looping, callback and instigator.
				PlayClipAtPoint(clipRef, transform.position);
			}
		}

		public void Stop(int channel = CHANNEL_MASTER)
		{
			if(channel >= 0 && channel < m_channels.Count)
			{
				m_channels[channel].Stop();
			}
			else
			{
				Debugger.Warning("Channel index out of range, no channel will stop");
			}
		}
		
		public void PlayOneShot(string clipName, int channel = CHANNEL_MASTER, float volume = 1f)
		{
			PlayOneShot(m_audioClips.GetClipFromName(clipName), channel, volume);
		}

		public void PlayOneShot(AudioClipReference clip, int channel = CHANNEL_MASTER, float volume = 1f)
		{
			if(channel >= 0 && channel < m_channels.Count)
			{
				m_channels[channel].PlayOneShot(clip, volume);
			}
			else if(m_oneShotChannels != null && m_oneShotChannels.Count > 0)
			{
				// A -1 or other out-of-range index uses the pool only when it has at least one
				// channel.
				PlayOneShotChannel(clip, volume);
			}
			else
			{
				PlayClipAtPoint(clip, transform.position);
			}
		}
		
		private void PlayOneShotChannel(AudioClipReference clip, float volume)
		{
			AudioChannel oneShotChannel = m_oneShotChannels[m_oneShotIndex];

			// The volume is set on the channel itself, so it stays in effect for whatever that
			// channel plays next.
			oneShotChannel.SetVolume(volume);
			oneShotChannel.Play(clip, 0, true);

			++m_oneShotIndex;
			// With 3 pool channels, successive calls use indexes 0, 1, 2, 0, and so on. Each call
			// forces its clip onto the channel that is next in turn.
			if(m_oneShotIndex >= m_oneShotChannels.Count)
			{
				m_oneShotIndex = 0;
			}
		}

		public void PlayClipAtPoint(AudioClipReference clip, Vector3 position = default(Vector3))
		{
			// A reference with no clip is skipped silently. The default position is the world
			// origin.
			if(clip.audioClip == null)
			{
				return;
			}
			
			AudioSource.PlayClipAtPoint(clip.audioClip, position);
		}
		#endregion
		
		#region GET
		public AudioChannel GetChannel(int channel = CHANNEL_MASTER)
		{
			return m_channels[channel];
		}

		public AudioClipGroup GetAudioClips()
		{
			return m_audioClips;
		}

		public AudioClipReference GetClipAtIndex(int i)
		{
			return m_audioClips.GetClipAtIndex(i);
		}

		public AudioMixer GetAudioMixer()
		{
			return m_audioMixer;
		}
		#endregion

		#region AUDIO SETTINGS
		private void ReadAudioSettingsFromFile()
		{
			// The file is read once from Start. If it is missing, or lacks the music key, it is
			// rewritten from the current flags, and no snapshot is applied on that path.
			string filepath = Path.Combine(UnityEngine.Application.persistentDataPath, SAVE_FILE);

			if(File.Exists(filepath))
			{
				string dataAsJson = File.ReadAllText(filepath);
				System.Collections.Hashtable settings = JSON.JsonDecode(dataAsJson) as System.Collections.Hashtable;

				if(settings.ContainsKey(MUSIC_KEY))
				{
					m_musicEnabled = (bool)settings[MUSIC_KEY];
					// Only the music key's presence is checked. The SFX and audio values are cast
					// directly and must be stored as booleans under their keys.
					m_sfxEnabled = (bool)settings[SFX_KEY];
					m_audioEnabled = (bool)settings[AUDIO_KEY];

					UpdateChannels();
				}
				else
				{
					WriteAudioSettingsToFile();
					return;
				}
			}
			else
			{
				WriteAudioSettingsToFile();
				return;
			}
		}

		private void WriteAudioSettingsToFile()
		{
			string filepath = Path.Combine(UnityEngine.Application.persistentDataPath, SAVE_FILE);

			System.Collections.Hashtable settings = new System.Collections.Hashtable();
			settings.Add(MUSIC_KEY, m_musicEnabled);
			settings.Add(SFX_KEY, m_sfxEnabled);
			settings.Add(AUDIO_KEY, m_audioEnabled);


			string json = JSON.JsonEncode(settings);

			// Deleting the file first means that AppendText starts an empty file, so each write
			// replaces the previous settings instead of adding to them.
			if(File.Exists(filepath))
			{
				File.Delete(filepath);
			}

			StreamWriter writer = File.AppendText(filepath);

			writer.Write(json);

			writer.Close();
		}
		#endregion

		#region PAUSE/UNPAUSE
		public void PauseChannel(int channel = CHANNEL_MASTER, float time = 0)
		{
			m_channels[channel].Pause(time);
		}

		public void UnpauseChannel(int channel = CHANNEL_MASTER, float time = 0)
		{
			m_channels[channel].Unpause(time);
		}
		#endregion

	}
}
