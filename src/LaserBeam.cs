/*
 * A projectile that sits kinematic until OnFire gives it a velocity and makes it dynamic. From
 * then on, FixedUpdate applies Ball's minimum sideways speed rule and turns the beam so its up
 * axis points against its motion. OnFire must come after Start, or Start makes the body kinematic
 * again.
 */
using UnityEngine;
using PlinkoServerObject;
using Core.Audio;
using Core.Utils;

public class LaserBeam : MonoBehaviour
{
	private bool			m_isActive;                          
	private Rigidbody2D		m_rigidbody;                          

	private void Start()
	{
		m_rigidbody = GetComponent<Rigidbody2D>();
        m_rigidbody.isKinematic = true;
	}

	public void OnFire(Vector3 forceDir, float fireForce)
	{
		m_isActive = true;

		var dir = forceDir * fireForce;
		Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
		rigidBody.velocity =  new Vector2(dir.x, dir.y);
		rigidBody.isKinematic = false;
	}

	private void RotateToFaceDirection()
	{
	    if (m_rigidbody != null)
	    {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, -m_rigidbody.velocity);
		}
	}

	private void FixedUpdate()
	{
	    if (m_isActive)
	    {
	        PlinkoGameSettings plinkoGameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

	        if (m_rigidbody.velocity.sqrMagnitude < plinkoGameSettings.ballSettings.minimumValocitySqMagnitude)
	        {
	            Vector2 newVelocity = m_rigidbody.velocity;
	            // Only x is replaced. An x of exactly 0 counts as positive, so a stalled beam is
	            // pushed right.
	            newVelocity.x = newVelocity.x < 0 ? plinkoGameSettings.ballSettings.applyHorizontalVelocityAsMinimum*(-1) : plinkoGameSettings.ballSettings.applyHorizontalVelocityAsMinimum;

	            m_rigidbody.velocity = newVelocity;
	        }

	        RotateToFaceDirection();
	    }
	}
}
