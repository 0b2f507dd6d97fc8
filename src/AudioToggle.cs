/*
 * Keeps a sound toggle's animation in step with the audio manager's enabled flag. On wake it plays
 * the resting state, and each button press flips the flag and plays the matching transition.
 */
using Core.Audio;
using Core.Events;
using Core.Utils;
using PlinkoCore;
using UnityEngine;
using UnityEngine.UI;

public class AudioToggle : PlinkoBaseBehaviour
{
	private const string ANIM_AUDIOON = "AudioOn";
	private const string ANIM_AUDIOOFF = "AudioOff";
	private const string ANIM_AUDIOON2OFF = "AudioOn2Off";
	private const string ANIM_AUDIOOFF2ON = "AudioOff2On";

	protected override void Awake()
	{
		base.Awake();
		SetInitialState();
	}

	// Initialise the state of the music member field and set the correct animation
	private void SetInitialState()
	{
		if (MonoSingleton<AudioManager>.Instance.AudioEnabled)
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOON);
		}
		else
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF);
		}
	}

	//event called by the button
	public void OnToggleSFX()
	{
		// The flag is read before it is flipped, so the branch below plays the transition out of
		// the old state; a true value plays AudioOn2Off.
		bool onOff = MonoSingleton<AudioManager>.Instance.AudioEnabled;
		MonoSingleton<AudioManager>.Instance.SetAudioEnable(!onOff, true);

		if (onOff)
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOON2OFF);
		}
		else
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF2ON);
		}
	}
}
