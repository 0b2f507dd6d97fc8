/*
 * A ball variant that blows up on its first peg contact. While physics simulates automatically,
 * OnCollisionEnter2D with a "PEG" object tells every peg inside the configured radius to die. It
 * then freezes the ball and plays the "Explode" animation, and the end of that animation reports
 * the ball dead through the inherited delegate. Between contacts, Update turns the ball so its
 * local up axis points against its velocity.
 */
using UnityEngine;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using PlinkoServerObject;
using TMPro;

public class ExplosiveBall : Ball
{
	#region Constants

	const string ANIM_EXPLODE 		= "Explode";
	const string ANIM_STARTSTATE	= "StartState";
	public new const string TAG		= "EXPLOSIVE_BALL";

	#endregion

	#region Private Variables

	private Rigidbody2D m_rigidbody;

	#region Serialized Private Variables

	[SerializeField] private TextMeshPro	m_boomText;

	#endregion

	#endregion

	#region Private/Protected Variables

	protected override void Awake()
	{
		base.Awake();
		// The rigidbody is looked up once and reused for the per-frame rotation.
		if (m_rigidbody == null)
		{
			m_rigidbody = this.gameObject.GetComponent<Rigidbody2D>();
		}
		
		m_boomText.SetText(TextManager.Get("ExplosiveBall.Boom"));
	}

	#endregion

	#region Public Functions
	public void OnCollisionEnter2D(Collision2D coll)
    {
		if(Physics2D.autoSimulation)
		{
			if (coll.gameObject.tag == "PEG")
			{
				// Pegs are gathered before Explode disables the collider, using the ball's
				// position at the moment of contact.
				FindAllPegsWithinExplosiveDistance();
				Explode();
				AudioManager.Instance.PlayOneShot(AudioClips.P_BOMB_HITANDEXPLODE, AudioManager.CHANNEL_SFX, 1f);
        	}
		}
    }

	#endregion

	#region Private/Protected Functions

	private void FindAllPegsWithinExplosiveDistance()
	{
		PlinkoGameSettings plinkoGameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        float explosiveRadius = plinkoGameSettings.ballSettings.explosiveRadius;

		// OverlapCircleAll returns an empty array when nothing overlaps, and the length check
		// covers that case.
		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, explosiveRadius); 
        if (colliders != null && colliders.Length > 0)
        {
            foreach (Collider2D col in colliders)
            {
                if (col.gameObject.tag == "PEG")
                {
                    // The Peg component must be on the same object as the tagged collider. A peg
                    // with several colliders in range is told to die once for each collider.
                    Peg peg = col.gameObject.GetComponent<Peg>();
                    if (peg != null)
                    {
                        peg.PerformDeathFromExplosion();
                    }
                }
            }
        }
	}

	protected override void Update()
	{
		base.Update();

		RotateToFaceDirection();
	}

	private void RotateToFaceDirection()
	{
	    if (m_rigidbody != null)
	    {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, -m_rigidbody.velocity);
		}
	}

	private void Explode()
	{
		CircleCollider2D col = GetComponent<CircleCollider2D>();
        // Disabling the collider and making the body static stop further contacts and movement.
        // This keeps the explosion in place and stops it from triggering again.
        col.enabled = false;

        Rigidbody2D rigidBody2D = GetComponent<Rigidbody2D>();
        rigidBody2D.bodyType = RigidbodyType2D.Static;

        m_uiAnimator.PlayAnimation(ANIM_EXPLODE, FinishedExplode);
	}
	
	private void FinishedExplode()
	{
        // The ball is reported dead only after the animation callback, so it stays alive until
        // then.
        m_delegate.BallDead(this);
	}

	#endregion
}
