/*
 * When a ball leaves this trigger, removes the parent peg's recorded hit from the ball so that peg
 * can register the ball again.
 */
using UnityEngine;

public class SlowPegExitCol : MonoBehaviour
{
    private void OnTriggerExit2D(Collider2D coll)
    {
        Ball ball = coll.gameObject.GetComponent<Ball>();
        int id = base.gameObject.transform.parent.gameObject.GetInstanceID();
        if (coll.gameObject.tag == Ball.TAG && ball.HasBallCollidedBefore(id))
        {
            ball.RemoveHitPeg(id);
        }
    }
}
