using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using PlinkoCore;
using UnityEngine;

/// <summary>
/// Aims while the player drags and, on release, fires the round's balls along the aim, one after
/// another or all at once in a spread. Each ball reports back through Ball.IDelegate when it dies;
/// once all are back the controller ends the round. A laser cannon holds one beam instead and
/// fires that.
/// </summary>
public class Cannon : PlinkoBaseBehaviour, Ball.IDelegate
{
	/// <summary>
	/// Screen distance the pointer must be dragged before the drag counts as an aim.
	/// </summary>
	private const float MIN_DRAG_DISTANCE = 20f;
	/// <summary>
	/// Aims are kept at least this steeply downward (y of the unit direction).
	/// </summary>
	private const float MAX_AIM_Y = -0.1f;

	/// <summary>
	/// A ball, an explosive ball or a laser beam.
	/// </summary>
	[SerializeField] private GameObject	m_prefabBall;
	[SerializeField] private Transform	m_firePoint;
	[SerializeField] private float		m_fireForce = 20f;
	/// <summary>
	/// Seconds between balls; ignored for a spread.
	/// </summary>
	[SerializeField] private float		m_fireInterval = 0.1f;
	/// <summary>
	/// Degrees between balls fired together; 0 fires them one after another.
	/// </summary>
	[SerializeField] private float		m_spreadAngle = 0f;

	private CannonController	m_controller;
	private Vector3				m_touchDownPosition;
	private bool				m_isAiming;
	private bool				m_hasFired;
	private int					m_ballsToFire;
	private List<Ball>			m_ballsInPlay = new List<Ball>();
	private LaserBeam			m_heldBeam;

	/// <summary>
	/// The last drag directions; the aim is their average, which smooths a shaky finger.
	/// </summary>
	private List<Vector3>		m_aimHistory = new List<Vector3>();
	private int					m_aimHistorySize = 3;
	private Vector3				m_aimDirection = new Vector3(0f, -1f, 0f);

	#region Life Cycle

	protected override void Awake()
	{
		base.Awake();

		m_controller = GetComponentInParent<CannonController>();
	}

	protected override void Update()
	{
		base.Update();

		if (m_hasFired || !MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed())
		{
			m_isAiming = false;
			return;
		}

		if (Input.GetMouseButtonDown(0) && !MonoSingleton<GameManager>.Instance.IsTouchDownPositionOnAnyCanvasButton(Input.mousePosition))
		{
			m_isAiming = true;
			m_touchDownPosition = Input.mousePosition;
			m_aimHistory.Clear();
		}

		if (m_isAiming)
		{
			Vector3 drag = Input.mousePosition - m_touchDownPosition;
			if (drag.magnitude >= MIN_DRAG_DISTANCE)
			{
				AddAimSample(drag.normalized);
			}

			// Letting go fires, unless the drag never got long enough to aim.
			if (!Input.GetMouseButton(0))
			{
				m_isAiming = false;
				if (m_aimHistory.Count > 0)
				{
					Fire();
				}
			}
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// Ready for a new shot: called when this cannon becomes the current one and at each round.
	/// </summary>
	public void SetupForNextRound()
	{
		m_hasFired = false;
		m_isAiming = false;

		if (m_heldBeam == null && m_prefabBall.GetComponent<LaserBeam>() != null)
		{
			m_heldBeam = Instantiate(m_prefabBall, m_firePoint.position, Quaternion.identity).GetComponent<LaserBeam>();
			m_heldBeam.transform.SetParent(MonoSingleton<GameManager>.Instance.GetBallTransform());
		}
	}

	/// <summary>
	/// Points the cannon at a world position (the tutorial's arc).
	/// </summary>
	public void AimAt(Vector3 worldPosition)
	{
		m_aimHistory.Clear();
		AddAimSample((worldPosition - m_firePoint.position).normalized);
	}

	/// <summary>
	/// Fires along the current aim, whoever may touch the cannon (the tutorial fires it).
	/// </summary>
	public void Fire()
	{
		if (m_hasFired)
		{
			return;
		}

		m_hasFired = true;
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
		GameEvents.SendCannonFiredEvent();

		if (m_heldBeam != null)
		{
			// The beam ends the round itself when it reaches the basket or the floor.
			m_heldBeam.OnFire(m_aimDirection, m_fireForce);
			m_heldBeam = null;
		}
		else
		{
			StartCoroutine(FireBalls(m_aimDirection, m_controller.GetGameBallsCount()));
		}
	}

	public bool GetHasCannonFired()
	{
		return m_hasFired;
	}

	public void SetAimHistorySize(int size)
	{
		m_aimHistorySize = Mathf.Max(1, size);
	}

	#endregion

	#region Private Functions

	private void AddAimSample(Vector3 direction)
	{
		m_aimHistory.Add(direction);
		while (m_aimHistory.Count > m_aimHistorySize)
		{
			m_aimHistory.RemoveAt(0);
		}

		Vector3 sum = Vector3.zero;
		foreach (Vector3 sample in m_aimHistory)
		{
			sum += sample;
		}

		// An aim that is too flat or upward is turned down to the flattest allowed angle.
		Vector3 aim = sum.normalized;
		if (aim.y > MAX_AIM_Y)
		{
			float x = aim.x < 0 ? -1f : 1f;
			aim = new Vector3(x * Mathf.Sqrt(1f - MAX_AIM_Y * MAX_AIM_Y), MAX_AIM_Y, 0f);
		}
		m_aimDirection = aim;
	}

	/// <summary>
	/// A spread fires every ball in the same frame, fanned around the aim; otherwise the balls
	/// leave one at a time in scaled time, so a pause holds them back.
	/// </summary>
	private IEnumerator FireBalls(Vector3 direction, int count)
	{
		m_ballsToFire = count;

		for (int i = 0; i < count; i++)
		{
			float angle = m_spreadAngle * (i - (count - 1) * 0.5f);
			FireBall(Quaternion.Euler(0f, 0f, angle) * direction);
			m_ballsToFire--;

			if (m_spreadAngle == 0f && m_ballsToFire > 0)
			{
				yield return new WaitForSeconds(m_fireInterval);
			}
		}

		CheckAllBallsBack();
	}

	private void FireBall(Vector3 direction)
	{
		GameObject ballObject = Instantiate(m_prefabBall, m_firePoint.position, Quaternion.identity);
		ballObject.transform.SetParent(MonoSingleton<GameManager>.Instance.GetBallTransform());

		Ball ball = ballObject.GetComponent<Ball>();
		m_ballsInPlay.Add(ball);
		ball.Initialise(this, direction, m_fireForce);
	}

	private void CheckAllBallsBack()
	{
		if (m_hasFired && m_ballsToFire == 0 && m_ballsInPlay.Count == 0)
		{
			m_controller.AllBallsBack();
		}
	}

	#endregion

	#region Ball.IDelegate

	/// <summary>
	/// A ball may report more than once (floor and basket in one fall); only the first counts.
	/// </summary>
	public void BallDead(Ball ball)
	{
		if (m_ballsInPlay.Remove(ball))
		{
			Destroy(ball.gameObject);
			CheckAllBallsBack();
		}
	}

	/// <summary>
	/// The cannon never steps the physics by hand to preview its aim, so no simulated contacts come.
	/// </summary>
	public void SimulatedBallCollision(ContactPoint2D contactPoint)
	{
	}

	#endregion
}
