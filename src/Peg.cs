/*
 * Runs one peg on the plinko board. The peg keeps its colour, hit count, grid column and row, spin
 * and type in a SaveState record. A ball hit takes one point off, and at zero the peg plays its
 * death. One of the Initialse overloads must run first, because most methods read m_saveState; the
 * IDelegate passed there is told about the kill and the end of the death animation. MoveUp raises
 * the row, either at once or by a lerp in Update, and then CheckForNearDeath compares that row
 * with the configured death height.
 */
using UnityEngine;
using TMPro;
using Core.Audio;
using UI;
using Core.Utils;
using System;
using PlinkoServerObject;

public class Peg : PlinkoCore.PlinkoBaseBehaviour
{
	/// <summary>
	/// Ranges for the random push in StartGameOverFall: x runs either side of zero so pegs scatter
	/// left or right, and y is always positive so each peg is first thrown upward.
	/// </summary>
	private const float GAME_OVER_X_MIN_FORCE = -100f;
	private const float GAME_OVER_X_MAX_FORCE = 100f;
	private const float GAME_OVER_Y_MIN_FORCE = 50f;
	private const float GAME_OVER_Y_MAX_FORCE = 250f;

	private const string ANIM_STARTSTATE = "StartState";
	private const string ANIM_NEARDEATH = "NearDeath";
	private const string ANIM_DESTROYED = "Destroyed";
	private const string ANIM_BUDGE = "Budge";
	private const string ANIM_HITPULSE = "HitPulse";

	private const int MAX_SFX_VALUE = 17;

	[SerializeField]
	private SpriteRenderer m_backgroundSprite;
	[SerializeField]
	private SpriteRenderer m_foregroundSprite;
	[SerializeField]
	protected TextMeshPro m_text;
	[SerializeField]
	private GameObject m_VFX = null;

	[SerializeField]
	private GameObject m_VFXRed = null;
	[SerializeField]
	private GameObject m_VFXGreen = null;
	[SerializeField]
	private GameObject m_VFXYellow = null;
	[SerializeField]
	private GameObject m_VFXBlue = null;

	[SerializeField]
	private float m_moveSpeed = 0f;

	[SerializeField]
	private AudioClipGroup m_hitSounds = null;
	/// <summary>
	/// Cleared while the hit pulse plays and set again by its completion callback, so quick
	/// repeated hits don't restart the pulse.
	/// </summary>
	private bool m_hitAnimCanPlay = true;

	/// <summary>
	/// Lerp state for an animated MoveUp: Update moves m_moveLerpTime from 0 to 1 while
	/// m_requiresMoveTo is set.
	/// </summary>
	private Vector3 m_moveToPos = Vector3.zero;
	private Vector3 m_moveFromPos = Vector3.zero;
	private bool m_requiresMoveTo = false;
	private float m_moveLerpTime = 0f;
	private GameObject m_vfxToUse = null;

	protected SaveState m_saveState;
	public Vector3 m_postion;

	/// <summary>
	/// Set by StartPegDeath and never cleared in this class; once set, moves, budges, cannon resets
	/// and near-death checks do nothing and GetInGameOver returns false.
	/// </summary>
	private bool m_isAwaitingDead = false;

	private IDelegate m_delegate;

	protected override void AddEventHandlers()
	{
		base.AddEventHandlers();

		GameEvents.CannonFired += HandleCannonFired;
	}

	protected override void RemoveEventHandlers()
	{
		base.RemoveEventHandlers();

		GameEvents.CannonFired -= HandleCannonFired;
	}

	public void Initialse(int pegValue, int colorIndex, int posX, int posY, IDelegate myDelegate, float rotSpeed, int rotDir, PegSpawner.TypeOfPegs pegType)
    {
		// The constructor takes height before column, so posY becomes m_pegHeight and posX becomes
		// m_pegX.
		m_saveState = new Peg.SaveState(colorIndex, pegValue, posY, posX, rotSpeed, rotDir, pegType);
		InitialiseCommon(myDelegate);
	}

	public void Initialse(Peg.SaveState saveState, IDelegate myDelegate)
    {
		// Every field is copied unchanged, so a restored peg turns the way it was saved.
		m_saveState = new Peg.SaveState(saveState.m_colorIndex, saveState.m_pegValue, saveState.m_pegHeight, saveState.m_pegX, saveState.m_rotSpeed, saveState.m_rotDir, saveState.m_pegType);
		InitialiseCommon(myDelegate);
		// A restored peg that is already on the last row starts its near-death animation at once.
		CheckForNearDeath();
	}

	private void InitialiseCommon(IDelegate myDelegate)
    {
		m_delegate = myDelegate;

		// Set initial values.
		if (m_text != null)
		{
			m_text.text = m_saveState.m_pegValue.ToString();
		}

		SetupVFXToUse();
	}

	/// <summary>
	/// Picks the burst effect by colour index: 0 yellow, 1 red, 2 green, any
	/// other value blue.
	/// </summary>
	private void SetupVFXToUse()
	{
        switch (m_saveState.m_colorIndex)
        {
		case 0:
			{
				m_vfxToUse = m_VFXYellow;
				break;
			}
		case 1:
			{
				m_vfxToUse = m_VFXRed;
				break;
			}
		case 2:
			{
				m_vfxToUse = m_VFXGreen;
				break;
			}
		default:
			{ 
				m_vfxToUse = m_VFXBlue;
				break;
			}
		}
	}

	public bool GetIsAwaitingDeath()
	{
		return m_isAwaitingDead;
	}

	/// <summary>
	/// Returns 0 before either Initialse has run.
	/// </summary>
	public int GetValue()
	{
		if (m_saveState != null)
		{
			return m_saveState.m_pegValue;
		}
		return 0;
	}

	public void NoBudge()
	{
		if (m_isAwaitingDead == false)
		{
			m_uiAnimator.PlayAnimation(ANIM_BUDGE);
		}
	}

	public void MoveUp(bool instant)
	{
		if (m_isAwaitingDead == false)
		{
			// The row advances straight away even for an animated move, so GetPosY and
			// GetInGameOver see the new row while the peg is still sliding; the near-death check
			// waits until Update ends the lerp.
			m_saveState.m_pegHeight++;
			m_moveFromPos = transform.position;
			Vector3 moveTo = transform.position;
			moveTo.y += MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.m_rowSpacing;
			
			if (instant == false)
			{
				m_moveLerpTime = 0f;
				m_requiresMoveTo = true;
				m_moveToPos = moveTo;
			}
			else
			{
				transform.position = moveTo;
				CheckForNearDeath();
			}
		}
	}

	/// <summary>
	/// Unlike MoveUp, this always snaps into place and does not run CheckForNearDeath.
	/// </summary>
	public void MoveDown()
	{
		if (m_isAwaitingDead == false)
		{
			m_saveState.m_pegHeight--;
			Vector3 moveTo = transform.position;
			moveTo.y -= MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.m_rowSpacing;
			transform.position = moveTo;
		}
	}

	public void StartGameOverFall()
	{
		// Adding a Rigidbody2D makes the peg a dynamic body, so the random push and gravity move
		// it.
		Rigidbody2D rb = gameObject.AddComponent<Rigidbody2D>();
		rb.AddForce(new Vector2(UnityEngine.Random.Range(GAME_OVER_X_MIN_FORCE, GAME_OVER_X_MAX_FORCE), UnityEngine.Random.Range(GAME_OVER_Y_MIN_FORCE, GAME_OVER_Y_MAX_FORCE)));
	}

	private void HandleCannonFired()
	{
		if (m_isAwaitingDead == false && m_uiAnimator)
		{
			// Each cannon shot sends every live peg that has an animator back to its start
			// animation state.
			m_uiAnimator.PlayAnimation(ANIM_STARTSTATE);
		}
	}

	public void PerformDeathFromExplosion()
	{
		StartPegDeath();
	}

	public virtual void StartPegDeath()
	{
		if (m_isAwaitingDead == false)
		{
			m_isAwaitingDead = true;

			// m_vfxToUse is chosen by colour in SetupVFXToUse, which must run in Initialse
			// before a death.
			Instantiate(m_vfxToUse, transform.position, transform.rotation);

			Collider2D collider = GetComponent<Collider2D>();
			// Turning the collider off lets balls pass through a dying peg so that no further hits
			// count.
			collider.enabled = false;

			if (m_uiAnimator)
			{
				// If there is no animator, FinishedPegDeath never runs and the delegate never
				// hears that the death finished.
				m_uiAnimator.PlayAnimation(ANIM_DESTROYED, FinishedPegDeath);
			}
		}
	}

	public void AnimEventKillPeg()
	{
		m_delegate.PegKilled(this);
	}

	private void FinishedPegDeath()
	{
		m_delegate.PegDeathAnimationFinished(this);
	}

	public bool GetInGameOver()
	{
		PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();

		// Rows count upward: with pegDeathHeight 10, a peg on row 9 is in game over (9 + 1 >= 10)
		// and one on row 8 is not.
		if (m_saveState.m_pegHeight + 1 >= settings.pegSpawnSettings.pegDeathHeight &&
			m_isAwaitingDead == false)
		{
			return true;
		}

		return false;
	}

	public PegSpawner.TypeOfPegs GetPegType()
	{
		return m_saveState.m_pegType;
	}

	public bool IsKillable()
    {
		if (m_saveState.m_pegType == PegSpawner.TypeOfPegs.SPINNING || m_saveState.m_pegType == PegSpawner.TypeOfPegs.SQUARE || m_saveState.m_pegType == PegSpawner.TypeOfPegs.ROUND)
        {
			return true;
        }
		return false;
    }

	public int GetRowsBelowDeathHeight()
    {
		PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		// With death height 10 and row 7 this gives 3; row 9 gives 1 even though GetInGameOver
		// already reports true there.
		return settings.pegSpawnSettings.pegDeathHeight - m_saveState.m_pegHeight;
	}

	public virtual SaveState GetSaveState()
	{
		return m_saveState;
	}

	protected override void Update()
	{
		base.Update();

		if (m_requiresMoveTo)
		{
			// m_moveSpeed is in lerp units per second: at 4 the move takes 0.25 s, and at 0 it
			// never finishes.
			m_moveLerpTime += Time.deltaTime * m_moveSpeed;

			if (m_moveLerpTime >= 1)
			{
				// Clamping to 1 makes the last frame land exactly on m_moveToPos.
				m_moveLerpTime = 1;
				m_requiresMoveTo = false;
				CheckForNearDeath();
			}

			Vector3 curPos = Vector3.Lerp(m_moveFromPos, m_moveToPos, m_moveLerpTime);
			transform.position = curPos;
		}
	}
		
	public void CheckForNearDeath()
    {
		if (m_isAwaitingDead == false)
        {
			// Play near death animation if needed.
			PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
			if (m_saveState.m_pegHeight + 1 >= settings.pegSpawnSettings.pegDeathHeight &&
				m_uiAnimator)
			{
				// A random normalized start time keeps nearby pegs from pulsing in step.
				float randtime = UnityEngine.Random.Range(0.0f, 1.0f);
				var anim = m_uiAnimator.GetAnimator();
				anim.Play(ANIM_NEARDEATH, -1, randtime);
			}
		}
    }

	protected virtual void PlayPegSound()
	{
		// A random clip from the group is picked on every hit.
		MonoSingleton<AudioManager>.Instance.PlayOneShot(ListExtensions.GetRandom<AudioClipReference>(m_hitSounds.audioClips), AudioManager.CHANNEL_ONESHOT, 1f);
	}

	protected virtual void OnCollisionEnter2D(Collision2D coll)
    {
		// When physics is stepped by hand with automatic simulation off, the hit only goes to the
		// Ball and the peg's value stays as it is.
		if (Physics2D.autoSimulation == true)
		{
			// Collided with a ball, reduce health
			if (coll.gameObject.tag == "BALL")
			{
				m_saveState.m_pegValue--;

				// The clamp keeps the value at zero or above: a peg restored with value 0 drops to
				// -1 on a hit, is clamped back to 0, and dies.
				m_saveState.m_pegValue = Mathf.Clamp(m_saveState.m_pegValue, 0, int.MaxValue);

				if (m_hitAnimCanPlay == true)
                {
					m_hitAnimCanPlay = false;
					m_uiAnimator.PlayAnimation(ANIM_HITPULSE, () =>
					{
						m_hitAnimCanPlay = true;
					}, 0.0f);
                }
				

				// Update displayed value.
				if (m_text != null)
				{
					m_text.text = m_saveState.m_pegValue.ToString();
				}

				if (m_saveState.m_pegValue <= 0)
				{
					// StartPegDeath checks m_isAwaitingDead, so calling it again does nothing.
					StartPegDeath();
				}

				if (SlowDeviceCheck.IsCheckNeeded())
				{
					SlowDeviceCheck.StartCheck(MonoSingleton<ScreenManager>.Instance);
				}

				PlayPegSound();
			}
		}
		else
		{
			if (coll.gameObject.tag == "BALL")
			{
				Ball ball = coll.gameObject.GetComponent<Ball>();
				if (ball != null)
				{ 
					// Only the first contact point is passed to the ball.
					if (coll.contacts != null && coll.contacts.Length > 0)
					{
						ContactPoint2D contact = coll.contacts[0];
						ball.SimulatedPhysicsCollisionWithPeg(contact);
					}
                }
				
            }
		}
	}

	public int GetPosX()
	{
		return m_saveState.m_pegX;
	}

	public int GetPosY()
	{
		return m_saveState.m_pegHeight;
	}

	/// <summary>
	/// Switches only a polygon or circle collider, whichever is present; other collider types stay
	/// as they are.
	/// </summary>
	public void EnableColision(bool col)
    {
		PolygonCollider2D polygonCollider = gameObject.GetComponent<PolygonCollider2D>();
		CircleCollider2D circleCollider = gameObject.GetComponent<CircleCollider2D>();
		if (polygonCollider != null)
        {
			polygonCollider.enabled = col;
		}
		if (circleCollider != null)
        {
			circleCollider.enabled = col;
		}
	}

	/// <summary>
	/// Callbacks to the peg's owner: PegDeathAnimationFinished comes from the end of the destroyed
	/// animation, and PegKilled from AnimEventKillPeg.
	/// </summary>
	public interface IDelegate
	{
		void PegDeathAnimationFinished(Peg peg);

		void PegKilled(Peg peg);
	}

	[Serializable]
	public class SaveState
	{
		/// <summary>
		/// Every parameter has a default, so a SaveState can be made empty and then filled by
		/// FillFromLevelCell.
		/// </summary>
		public SaveState(int colorIndex = 0, int pegValue = 0, int pegHeight = 0, int pegX = 0, float rotSpeed = 0f, int rotDir = 0, PegSpawner.TypeOfPegs pegType = PegSpawner.TypeOfPegs.ROUND)
		{
			m_colorIndex = colorIndex;
			m_pegValue = pegValue;
			m_pegX = pegX;
			m_pegHeight = pegHeight;
			m_rotSpeed = rotSpeed;
			m_rotDir = rotDir;
			m_pegType = pegType;
		}

		public void FillFromLevelCell(PlinkoServerObject.Level.LevelCell levelCell)
		{
			// Level cells always give colour 0, which selects the yellow effect in SetupVFXToUse.
			this.m_colorIndex = 0;
			this.m_pegValue = levelCell.value;
			this.m_pegHeight = levelCell.positionY;
			this.m_pegX = levelCell.positionX;
			this.m_rotSpeed = levelCell.rotationalSpeed;
			// A level cell's spin direction is the opposite of the peg's.
			this.m_rotDir = levelCell.rotationalDirection * -1;
			// Any non-zero spin makes the peg SPINNING whatever its cellType; for example,
			// rotationalDirection 1 gives m_rotDir -1 and SPINNING. With no spin, cellType is cast
			// directly, so its numbers must match the TypeOfPegs order.
			if (m_rotDir != 0)
            {
				this.m_pegType = PegSpawner.TypeOfPegs.SPINNING;
            }
            else
            {
				this.m_pegType = (PegSpawner.TypeOfPegs)levelCell.cellType;
            }
		}

		public int m_colorIndex;
		public int m_pegValue;
		public int m_pegHeight;
		public int m_pegX;
		public float m_rotSpeed;
		public int m_rotDir;
		public PegSpawner.TypeOfPegs m_pegType;
	}
}
