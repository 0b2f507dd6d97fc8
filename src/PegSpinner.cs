/*
 * Spins a peg a fixed amount each unpaused frame while its label turns the other way, and runs a
 * looping sound on audio channel 3. Each started spinner replays the loop and adds to a static
 * count. A death lowers the count and stops the loop at zero. The loop also stops on either
 * game-over event or when the in-game menu opens.
 */
using System;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class PegSpinner : Peg
{
    [SerializeField] private GameObject m_textObject;
    
    
    //counter used to reset cache save state (issue unity 57445)
    private static int          s_spinnerCount      = 0;
    
    private AudioSource         m_audioSourceReference;
    
    /// <summary>
    /// The count rises here, so only spinners that reached Start are counted.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.PEG_SPINNING_LOOP, 3, 0, false, true);
        GameEvents.ChallengeGameOver += ChallengeOver;
        GameEvents.EndlessGameOver += StopSound;
        GameEvents.IngamePause += IngameMenuAction;
        m_audioSourceReference = MonoSingleton<AudioManager>.Instance.GetChannel(3).GetAudioSource();
        s_spinnerCount++;
    }

    protected override void OnDestroy()
    {
        GameEvents.ChallengeGameOver -= ChallengeOver;
        GameEvents.EndlessGameOver -= StopSound;
        GameEvents.IngamePause -= IngameMenuAction;
    }

    //required due to the problems with the save states
    //cache not on each peg, but in a common location as all spinning pegs run on the same thread
    public static void Reset()
    {
        s_spinnerCount = 0;
    }

    /// <summary>
    /// For example, two spinners give a count of 2. The first death leaves 1 and the loop keeps
    /// playing; the second leaves 0 and stops it.
    /// </summary>
    public override void StartPegDeath()
    {
        base.StartPegDeath();
        s_spinnerCount--;
        if (s_spinnerCount == 0)
        {
            StopSound();
        }
    }

    /// <summary>
    /// true means the menu opened, false means it closed.
    /// </summary>
    private void IngameMenuAction(bool open)
    {
        if (open == true)
        {
            StopSound();
        }
        else
        {
            ResumeSound();
        }
    }

    private void ChallengeOver(bool won)
    {
        StopSound();
    }

    private void StopSound()
    {
        MonoSingleton<AudioManager>.Instance.Stop(3);
    }

    private void ResumeSound()
    {
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.PEG_SPINNING_LOOP, 3, 0, false, true);
    }

    protected override void Update()
    {
        base.Update();
        // Skipped while timeScale is 0, such as during an interstitial.
        if (Time.timeScale > 0)
        {
            // Degrees per frame equal direction times speed from the saved state. The label turns
            // by the negative so its world orientation stays fixed.
            Vector3 rot = new Vector3(0, 0, m_saveState.m_rotDir * m_saveState.m_rotSpeed);
            gameObject.transform.Rotate(rot);
            m_textObject.transform.Rotate(rot*-1);
        }
    }

    protected override void PlayPegSound()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SPINNING_HIT, 5);
    }
}
