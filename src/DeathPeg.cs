using UnityEngine;

/// <summary>
/// A block that never breaks and takes any ball that touches it out of play.
/// </summary>
public class DeathPeg : Peg
{
	protected override void OnCollisionEnter2D(Collision2D coll)
	{
		if (Physics2D.autoSimulation && coll.gameObject.tag == Ball.TAG)
		{
			coll.gameObject.GetComponent<Ball>().DeathPegCollision();
		}
	}
}
