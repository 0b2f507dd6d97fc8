/*
 * Plays one of four wall-hit sounds, chosen at random, when a ball or explosive ball collides with
 * this wall, provided physics is auto-simulating and the game is not over.
 */
using System;
using UnityEngine;
using Core.Audio;
using Core.Utils;
using PlinkoCore;

public class Wall : PlinkoBaseBehaviour
{
    private AudioClipReference[] m_wallCollisionAudioClips;

    private void Start()
    {
        m_wallCollisionAudioClips = new AudioClipReference[]
        {
            AudioClips.INGAME_BALL_WALL,
            AudioClips.INGAME_BALL_WALL_2,
            AudioClips.INGAME_BALL_WALL_3,
            AudioClips.INGAME_BALL_WALL_4,
        };
    }

    protected virtual void OnCollisionEnter2D(Collision2D coll)
    {
        // Collisions during script-driven simulation, with automatic simulation off, make no
        // sound.
        if (!Physics2D.autoSimulation)
        {
            return;
        }
        if (coll.gameObject.tag == Ball.TAG || coll.gameObject.tag == ExplosiveBall.TAG)
        {
            if (!MonoSingleton<GameManager>.Instance.IsGameOver())
            {
                // Random.Range with int bounds excludes the upper bound, so the index runs from 0
                // to 3.
                int index = UnityEngine.Random.Range(0, m_wallCollisionAudioClips.Length);
                MonoSingleton<AudioManager>.Instance.PlayOneShot(m_wallCollisionAudioClips[index], 5, 1f);
            }
        }
    }
}
