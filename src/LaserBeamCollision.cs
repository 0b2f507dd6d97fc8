/*
 * Laser trigger handler that kills the pegs it passes. On a "WINNER" or "Finish" object it marks
 * the cannon ready, raises all-balls-dead and destroys its parent object, which must exist.
 */
using UnityEngine;
using Core.Utils;

public class LaserBeamCollision : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D coll)
    {
		if(Physics2D.autoSimulation)
		{
			if (coll.gameObject.tag == "PEG")
			{
				coll.gameObject.GetComponent<Peg>().StartPegDeath();
			}
			
			if(coll.gameObject.tag == "WINNER")
	        {
				GameManager.Instance.CannonReadyForNextRoundStart();
	            GameEvents.SendAllBallsDeadEvent();

				// A "WINNER" hit also counts as one capture on that basket.
				Basket basket = coll.gameObject.GetComponentInParent<Basket>();
				basket.CapturedBall();

	            Destroy(gameObject.transform.parent.gameObject);
	        }

            if (coll.gameObject.tag == "Finish")
	        {
	            GameManager.Instance.CannonReadyForNextRoundStart();
	            GameEvents.SendAllBallsDeadEvent();

	            Destroy(gameObject.transform.parent.gameObject);
            }
		}
    }
}
