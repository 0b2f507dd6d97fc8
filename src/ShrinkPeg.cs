/*
 * On auto-simulated physics, every hit by a ball tagged BALL sets its scale to the configured
 * shrink size and plays the shrink sound. Under manual simulation it only passes the first contact
 * point to the ball's simulated collision.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class ShrinkPeg : Peg
{
    protected override void OnCollisionEnter2D (Collision2D coll)
    {
        var ball = coll.gameObject.GetComponent<Ball> ();
        
        if (Physics2D.autoSimulation)
        {
            if (coll.gameObject.tag == "BALL" && ball != null)
            {
                PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
                float shrinkSize = gameSettings.pegSpawnSettings.shrinkPegSize;
                // Applied on every hit, not once per ball, so repeat hits set the same size again.
                ball.transform.localScale = new Vector2(shrinkSize, shrinkSize);
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SHRINK_HIT, 5);
            }
        }
        else // manual simulation
        {
            if (coll.gameObject.tag == "BALL" && ball != null && coll.contacts != null && coll.contacts.Length > 0)
            {
                ContactPoint2D contact = coll.contacts[0];
                ball.SimulatedPhysicsCollisionWithPeg(contact);
            }
        }
    }

}
