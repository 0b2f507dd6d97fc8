/*
 * An abstract basket that sways from side to side and counts down the balls it still needs.
 * Initialise, and SetupForNextLevel once the count has been used up, take the count from the
 * subclass's GetBucketCountFromBalls. CapturedBall lowers the count and, on reaching zero, calls
 * BucketFull and marks the basket finished for the level. When AllBallsDead fires, an unfinished
 * basket tells GameManager it is ready. A finished basket runs PostAllBallsDead instead, and
 * subclasses can call ReadyForNextRound from there.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using PlinkoCore;
using PlinkoServerObject;
using TMPro;

public abstract class Basket : PlinkoBaseBehaviour
{
	private const int BALL_COUNT_TO_ADD = 1;

	#region Constants
	
	#endregion

	#region Public Variables
	
	#endregion

	#region Private Variables
	[SerializeField] private float							m_maxMove;
	[SerializeField] private float							m_speedMod;
	[SerializeField] private Text 							m_textCount;
	[SerializeField] private GameObject						m_SFX_NewBall;
	[SerializeField] private GameObject						m_VFX_NewBall;
	[SerializeField] private TextMeshPro					m_plusBallCount;

	private float m_timer;
	private int m_count;

	/// <summary>
	/// Set by the capture that empties the count and cleared by SetupForNextLevel. While it is set,
	/// CapturedBall ignores further balls and AllBallsDead goes to PostAllBallsDead.
	/// </summary>
	private bool m_finishedForLevel;

	#endregion

	#region Private/Protected Variables

	protected bool m_basketFull;

	#endregion

	#region Public Functions

	public void Initialise(int gameBalls)
	{
		SetBucketCount(gameBalls);
	}

	#endregion

	#region Private/Protected Functions

	protected Basket() {}

	protected override void Start()
	{
		base.Start();

        if (m_plusBallCount != null)
        {
            // The localised "Basket.NewBall" text is used as a format string with
            // BALL_COUNT_TO_ADD (1) as its argument.
            m_plusBallCount.SetText(string.Format(TextManager.Get("Basket.NewBall"), BALL_COUNT_TO_ADD));
        }
    }

	protected abstract int GetBucketCountFromBalls(int gameBalls);
	protected abstract void BucketFull();
	public abstract bool ShouldSpecialBasketBeRemoved();

	protected override void AddEventHandlers()
	{
		base.AddEventHandlers ();

		GameEvents.AllBallsDead += HandleAllBallsDead;
	}

	protected override void RemoveEventHandlers()
	{
		base.RemoveEventHandlers ();

		GameEvents.AllBallsDead -= HandleAllBallsDead;
	}

	private void HandleAllBallsDead()
	{
		if(m_finishedForLevel)
		{
			PostAllBallsDead();
		}
		else
		{
			GameManager.Instance.BasketReadyForNextRoundStart();
		}
	}

	protected override void Update()
	{
        base.Update();

		// The timer grows by m_speedMod per second, and the sine keeps x between -m_maxMove and
		// +m_maxMove. With m_speedMod 2, one full sway takes about 3.14 s (2π / 2).
		m_timer += Time.deltaTime * m_speedMod;

		float moveDirection = Mathf.Sin(m_timer);
		float calcDistance = m_maxMove * moveDirection;
		Vector3 newPos = transform.localPosition;
		// Only the local x changes, so the basket keeps its parent-relative y and z.
		newPos.x = calcDistance;
		transform.localPosition = newPos;
	}

	public virtual void SetupForNextLevel(int gameBalls)
	{
		m_finishedForLevel = false;

		// The count is refilled only when it is used up. A partly filled basket carries its
		// remaining count into the next level.
		if(m_count <= 0)
		{
			SetBucketCount(gameBalls);
		}
		
		m_textCount.text = m_count.ToString();
	}

	private void SetBucketCount(int gameBalls)
	{
		m_count = GetBucketCountFromBalls(gameBalls);
		m_textCount.text = m_count.ToString();
	}

	protected void ReadyForNextRound()
	{
		GameManager.Instance.BasketReadyForNextRoundStart();
	}

	protected virtual void PostAllBallsDead()
	{
		// Override to customise
	}

	protected virtual void BallInBasketSound()
	{
		// Override to customise
	}
	
	public virtual void CapturedBall()
	{
		if(!m_finishedForLevel)
		{
			m_count--;

			// The check also covers a count that started at zero or below. It is clamped to 0 and
			// the label is cleared rather than showing 0.
			if(m_count <= 0)
            {
                BucketFull();
		        m_finishedForLevel = true;
	            m_count = 0;
	            m_textCount.text = string.Empty;
            }
            else
	        {
		        m_textCount.text = m_count.ToString();
	        }
            
			// Runs for every accepted capture, including the one that filled the basket, after
			// BucketFull.
			BallInBasketSound();
		}
	}

	#endregion
}
