using Core.Audio;
using Core.Utils;
using UnityEngine;

public class SlowPeg : Peg
{
    protected override void OnCollisionEnter2D (Collision2D coll)
    {
        var hitMovement = coll.gameObject.GetComponent<Ball>();

        if (Physics2D.autoSimulation)
        {
            // Each ball is stopped once per slow peg, by instance ID; later hits have no effect.
            if (coll.gameObject.tag == "BALL" && hitMovement != null && hitMovement.HasBallCollidedBefore(gameObject.GetInstanceID()) == false)
            {
                hitMovement.AddHitPeg(gameObject.GetInstanceID());
                hitMovement.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SNAIL_HIT, 5);
            }
        }
        else // manual simulation
        {
            if (coll.gameObject.tag == "BALL" && hitMovement != null && coll.contacts != null && coll.contacts.Length > 0)
            {
                // Manual mode stops the ball on every hit with no once-only check.
                hitMovement.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                ContactPoint2D contact = coll.contacts[0];
                hitMovement.SimulatedPhysicsCollisionWithPeg(contact);
            }
        }
    }
}
