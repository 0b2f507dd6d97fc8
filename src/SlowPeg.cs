/*
 * Stops a ball dead on contact. With auto-simulated physics this happens only on the ball's first
 * hit of this peg, tracked by instance ID on the ball. Under manual simulation every hit zeroes
 * velocity before handing the first contact to the ball.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class SlowPeg : Peg
{
    protected override void OnCollisionEnter2D (Collision2D coll)
    {
        var ball = coll.gameObject.GetComponent<Ball>();

        if (Physics2D.autoSimulation)
        {
            if (coll.gameObject.tag == "BALL" && ball != null && ball.HasBallCollidedBefore(gameObject.GetInstanceID()) == false)
            {
                // The ID is recorded before the velocity is zeroed, so later contacts with this
                // same peg fail the check above.
                ball.AddHitPeg(gameObject.GetInstanceID());
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SNAIL_HIT, 5);
            }
        }
        else // manual simulation
        {
            if (coll.gameObject.tag == "BALL" && ball != null && coll.contacts != null && coll.contacts.Length > 0)
            {
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                ContactPoint2D contact = coll.contacts[0];
                ball.SimulatedPhysicsCollisionWithPeg(contact);
            }
        }
    }
}
