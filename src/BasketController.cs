/*
 * Owns the one active basket and decides which prefab it is built from. Initialise restores or
 * creates a SaveState and builds a normal basket. SetupForNextLevel, on each round, then does one
 * of three things: shows the bonus basket once the scheduled round is reached, returns a special
 * basket to normal, or lets the current basket reset itself. Swaps and basket power-ups only
 * record the target prefab and play the "ChangeBasket" animation. The old basket is destroyed and
 * the recorded prefab is built, with the stored ball count, only in AnimEventChangeBucket.
 * GenerateSaveState hands out the same SaveState instance, which holds the scheduled bonus round.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using PlinkoCore;

using PlinkoServerObject;

public class BasketController : PlinkoBaseBehaviour
{
    //-------- Serialized ----------
    [SerializeField] private GameObject 				m_prefabBasketNormal;
	[SerializeField] private GameObject					m_prefabBasketBonus;
	[SerializeField] private GameObject					m_prefabBumperBasket;
	[SerializeField] private GameObject					m_prefabXLBasket;
	[SerializeField] private Transform					m_basketContainer;
    //----------------------------
    
    //-------- Constants -----------
    private const string ANIM_CHANGEBASKET 	= "ChangeBasket";
    private const string ANIM_STARTSTATE 	= "StartState";
    //----------------------------

    //-------- Private ------------
	private SaveState 		m_saveState;
	/// <summary>
	/// CreateBasket builds only while this is null, so a swap must clear it first.
	/// </summary>
	private Basket			m_activeBasket;
	private GameObject		m_basketToChangeTo;
	/// <summary>
	/// The ball count passed to Initialise on the next basket that is built.
	/// </summary>
	private int				m_toBucketGameBalls;
	private BasketType		m_basketType;
    //----------------------------

    public enum BasketType
	{
		NORMAL,
		BUMPER,
		XL,
		BONUS,
		NUM
	}

	#region Life Cycle
    protected override void Awake()
    {
        base.Awake();
    }

	protected override void AddEventHandlers()
	{
		base.AddEventHandlers();

		// Bucket
		GameEvents.PowerUpSelected += HandlePowerUpSelected;
	}

	protected override void RemoveEventHandlers()
	{
		base.RemoveEventHandlers();

		// Bucket
		GameEvents.PowerUpSelected -= HandlePowerUpSelected;
	}

	#endregion

	#region Public Functions

	public void Initialise(SaveState saveState, int gameBalls)
	{
		// A null save state is treated as a new game. A fresh SaveState is made and the next bonus
		// round is scheduled with no extra offset.
		if(saveState != null)
		{
			m_saveState = saveState;
        }
		else
		{
			m_saveState = new SaveState();
            SetNewLevelForBonusRound(0);
		}
		
		m_basketToChangeTo = m_prefabBasketNormal;
		m_basketType = BasketType.NORMAL;
		m_toBucketGameBalls = gameBalls;
		
		// Always starts with the normal basket, even when the save state was restored.
		CreateBasket();
	}

    public void HandlePowerUpSelected(GameManager.PowerUpType powerUp)
	{
		var plinkoGameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		// Power-up types other than the two basket ones fall through with no effect.
		switch(powerUp)
		{
			case GameManager.PowerUpType.BASKET_BUMPER:
				// The offset pushes the next bonus round past the turns the power-up basket stays
				// active. At round 10, with 3 active turns and a random gap of 2, the bonus comes
				// at round 15.
				SetNewLevelForBonusRound(plinkoGameSettings.basketSettings.bumperBasketActiveTurns);
				ChangeBasketFromPowerUpSelection(m_prefabBumperBasket);
				m_basketType = BasketType.BUMPER;

				AudioManager.Instance.PlayOneShot(AudioClips.P_BUMPER_EQUIPPED, AudioManager.CHANNEL_SFX);
			break;

			case GameManager.PowerUpType.BASKET_XL:
				SetNewLevelForBonusRound(plinkoGameSettings.basketSettings.xlBasketActiveTurns);
				ChangeBasketFromPowerUpSelection(m_prefabXLBasket);
				m_basketType = BasketType.XL;

				AudioManager.Instance.PlayOneShot(AudioClips.P_XLBASKET_EQUIPPED, AudioManager.CHANNEL_SFX);
			break;
		}
	}
	
	private void CreateBasket()
	{
		// If a basket already exists, this call does nothing.
		if(m_activeBasket == null)
		{
			var basketObject = Instantiate(m_basketToChangeTo);
			m_activeBasket = basketObject.GetComponent<Basket>();
			// Passing false keeps the prefab's local transform relative to the container instead
			// of its world position.
			m_activeBasket.transform.SetParent(m_basketContainer, false);
			
			m_activeBasket.Initialise(m_toBucketGameBalls);
		}
	}

	public BasketType GetBasketType()
	{
		return m_basketType;
	}

	public void SetupForNextLevel(int gameBalls)
	{		
		m_toBucketGameBalls = gameBalls;

		// Challenge games never swap baskets. The current basket just resets.
		if(GameManager.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
		{
			m_activeBasket.SetupForNextLevel(gameBalls);
			return;
		}

		// Always-on power-ups count only in endless games.
		bool isAlwaysOn = GameManager.Instance.IsPowerUpAlwaysOn() && GameManager.Instance.GetGameType() == GameManager.GameType.ENDLESS;
		bool isPowerUpAvailable = GameManager.Instance.IsPowerUpAvailable();

        bool powerUpAlterBasketChange = false;
		// Once the scheduled round is reached, the next bonus round is rescheduled with offset 1,
		// even when the conditions below keep the bonus basket from appearing.
		if (GameManager.Instance.GetRoundNumber() >= m_saveState.m_levelForBonusCannon)
		{
				SetNewLevelForBonusRound(1);

				if (!isAlwaysOn && !isPowerUpAvailable && GameManager.Instance.GetGameType() != GameManager.GameType.FTUE)
				{ 
					// The bucket tutorial is created only while the saved flag says it has not
					// been seen.
					if(!SaveHelpers.Instance.GetHasSeenBucketFTUE())
					{
						FTUEManager.Instance.CreateBucketFTUE();
					}

		    		powerUpAlterBasketChange = true;
					ChangeBasket(m_prefabBasketBonus);
					m_basketType = BasketType.BONUS;

					AudioManager.Instance.PlayOneShot(AudioClips.B_BUCKET_APPEARS, AudioManager.CHANNEL_SFX);
				}
		}
		else if (m_activeBasket.ShouldSpecialBasketBeRemoved())
		{
			if(isAlwaysOn)
			{
				GameEvents.SendPowerUpWonEvent();
			}

		    powerUpAlterBasketChange = true;
			ChangeBasket(m_prefabBasketNormal);
			m_basketType = BasketType.NORMAL;
		}

        // When a swap has started, the new basket gets its count through Initialise when it is
        // built, so the outgoing basket is not reset.
        if(!powerUpAlterBasketChange)
	    {
	        m_activeBasket.SetupForNextLevel(gameBalls); 
        }
	}

	private void SetNewLevelForBonusRound(int bonusOffset)
	{
		PlinkoGameSettings plinkoGameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

		System.Random random = new System.Random();

		// Both bounds are clamped to at least 1, and the maximum gets +1 because Random.Next
		// excludes its upper bound. With a minimum of 3 and a maximum of 5, Next(3, 6) gives 3 to
		// 5 rounds ahead.
		int minBound = Mathf.Clamp(plinkoGameSettings.basketSettings.turnsBetweenBonusBucketMin, 1, int.MaxValue);
		int maxBound = Mathf.Clamp(plinkoGameSettings.basketSettings.turnsBetweenBonusBucketMax+1, 1, int.MaxValue);

		int roundInc = bonusOffset + random.Next(minBound, maxBound);
		m_saveState.m_levelForBonusCannon = GameManager.Instance.GetRoundNumber() + roundInc;
	}

	private void ChangeBasket(GameObject bucket)
	{
		m_basketToChangeTo = bucket;
		m_uiAnimator.PlayAnimation(ANIM_CHANGEBASKET);
	}

	private void ChangeBasketFromPowerUpSelection(GameObject bucket)
	{
		m_basketToChangeTo = bucket;
		// Only power-up swaps pass a callback, so only they allow cannon interaction again when
		// the animation ends.
		m_uiAnimator.PlayAnimation(ANIM_CHANGEBASKET, OnAnimFinished);
        
	}

    private void OnAnimFinished()
	{
	    GameManager.Instance.SetCannonInteractionAllowed(true);
    }
    
	public SaveState GenerateSaveState()
	{
		return m_saveState;
	}
    #endregion

    #region Anim

    public void AnimEventChangeBucket()
    {

        // Destroy removes the object at the end of the frame. Clearing the field at once lets
        // CreateBasket build the replacement straight away.
        Destroy(m_activeBasket.gameObject);
		m_activeBasket = null;
		CreateBasket();
    }
    #endregion

    #region SaveState

    [Serializable]
	public class SaveState
	{
		public int m_levelForBonusCannon;
		
		public void FillFromLevel(Level level)
		{
			// Sets -1 whatever level is passed, so any round number of -1 or more reaches the
			// bonus check on the next non-challenge SetupForNextLevel.
			m_levelForBonusCannon = -1;
		}
	}

    #endregion
}
