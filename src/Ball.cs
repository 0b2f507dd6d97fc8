/*
 * Drives one plinko ball. Initialise stores the delegate, sets the launch velocity and creates the
 * list of pegs hit, so it must run before any peg bookkeeping or any death report. While the
 * physics simulation runs automatically, touching a "Finish" or "WINNER" trigger reports the ball
 * dead through IDelegate, and a "WINNER" hit also counts a capture on the basket. FixedUpdate
 * keeps a slow ball moving sideways.
 */
using UnityEngine;
using PlinkoCore;
using PlinkoServerObject;
using Core.Audio;
using Core.Utils;
using TMPro;

public class Ball : PlinkoBaseBehaviour
{
	#region Constants
	public const string TAG = "BALL";
	#endregion

	#region Public Variables

	[SerializeField] private GameObject		m_VFX_Winner;

	#endregion

	#region Private Variables

	/// <summary>
	/// Peg ids this ball has touched. The list stays null until Initialise, so calling the peg
	/// methods earlier throws. Duplicate ids are kept.
	/// </summary>
	private System.Collections.Generic.List<int> m_collidedPegs;

	protected IDelegate m_delegate;

	#endregion

	#region Public Functions
	public void AddHitPeg(int pegToAdd)
	{
		m_collidedPegs.Add(pegToAdd);
	}

	public void RemoveHitPeg(int pegToRemove)
	{
		// List.Remove drops only the first matching entry, so an id added twice still counts as
		// hit after one removal.
		m_collidedPegs.Remove(pegToRemove);
	}

	public bool HasBallCollidedBefore(int pegToCheck)
	{
		return m_collidedPegs.Contains(pegToCheck);
	}

	#endregion

	#region Private/Protected Functions

	void FixedUpdate()
	{
		PlinkoGameSettings plinkoGameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

		Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();

		// Compares squared speed, which avoids a square root. For example, a setting of 0.25
		// catches speeds below 0.5.
		if(rigidBody.velocity.sqrMagnitude < plinkoGameSettings.ballSettings.minimumValocitySqMagnitude)
		{
			Vector2 newVelocity = rigidBody.velocity;
            // Only x is replaced and y is kept. The sign follows the current x, and an x of
            // exactly 0 counts as positive. With velocity (-0.1, 0.2) and a setting of 1.5, the
            // result is (-1.5, 0.2).
            newVelocity.x = newVelocity.x < 0 ? plinkoGameSettings.ballSettings.applyHorizontalVelocityAsMinimum * (-1) : plinkoGameSettings.ballSettings.applyHorizontalVelocityAsMinimum;

            rigidBody.velocity = newVelocity;
		}
	}

    public void Initialise(IDelegate myDelegate, Vector3 forceDir, float force)
    {
        m_delegate = myDelegate;
        
		// forceDir is not normalised here, so its length also scales the speed. The z part is
		// dropped.
		var dir = forceDir * force;
		Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
		rigidBody.velocity =  new Vector2(dir.x, dir.y);

		m_collidedPegs = new System.Collections.Generic.List<int>();
    }

	public void SetVelocity(Vector3 forceDir, float fireForce)
	{
		var dir = forceDir * fireForce;
		Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
		rigidBody.velocity =  new Vector2(dir.x, dir.y);
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		// Triggers act only while Physics2D simulates automatically. Contacts made during manually
		// stepped physics are ignored here.
		if(Physics2D.autoSimulation)
		{
			if(other.gameObject.tag == "Finish")
			{
				// After game over only the sound is skipped. BallDead is still reported.
				if(!GameManager.Instance.IsGameOver())
				{
					AudioManager.Instance.PlayOneShot(AudioClips.INGAME_BALL_OUT, 5);
				}
				
				m_delegate.BallDead(this);
			}
            if(other.gameObject.tag == "WINNER")
	        {
				// The effect appears one unit above the trigger and is parented under the ball
				// transform that GameManager returns.
				var vfx = Instantiate(m_VFX_Winner, new Vector3(other.transform.position.x, other.transform.position.y + 1.0f, other.transform.position.z), m_VFX_Winner.transform.rotation);
				vfx.transform.SetParent(GameManager.Instance.GetBallTransform());

				if(!GameManager.Instance.IsGameOver())
				{
					AudioManager.Instance.Play(AudioClips.INGAME_BALL_IN_LONG, 4);
					AudioManager.Instance.PlayOneShot(AudioClips.INGAME_BALL_IN, 5);
				}
				
				// The "WINNER" collider must have a Basket on its own object or on a parent.
				// Otherwise basket is null and CapturedBall throws.
				Basket basket = other.gameObject.GetComponentInParent<Basket>();
				basket.CapturedBall();

				m_delegate.BallDead(this);
	        }
		}
	}

	public void SimulatedPhysicsCollisionWithPeg(ContactPoint2D contactPoint)
	{
		m_delegate.SimulatedBallCollision(contactPoint);
	}

	public void DeathPegCollision()
	{
		m_delegate.BallDead(this);
	}

	#endregion

	#region IDelegate

	/// <summary>
	/// The callback contract the owner passes to Initialise. Every death path and every simulated
	/// peg contact goes through it.
	/// </summary>
	public interface IDelegate
	{
        void BallDead(Ball ball);
		void SimulatedBallCollision(ContactPoint2D contactPoint);
	}

	#endregion
}
