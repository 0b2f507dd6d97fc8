/*
 * Builds and runs the peg grid for both the challenge and endless modes. It creates fresh rows of
 * random round or square pegs, or rebuilds pegs and force fields from a SaveState. On each
 * StartNextRound it advances the grid and decides between a loss, a challenge win, a no-budge
 * pause or a new row. m_pegs and m_forcefield are the shared lists every step reads and changes.
 * Awake must run before Initialise because it creates those lists. Pegs report back through
 * PegKilled and PegDeathAnimationFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Ads;
using Core.Audio;
using Core.Debugging;
using Core.Utils;
using UnityEngine;
using PlinkoCore;

//script spawns and removes level rows, also checks for level game overs
public class PegSpawner : PlinkoBaseBehaviour, Peg.IDelegate
{
    /// <summary>
    /// Grid cell (column 4, row 1) that the first-time layout makes sure holds a peg.
    /// </summary>
    private const int TUT_PEG_POS_X = 4;
    private const int TUT_PEG_POS_Y = 1;
    
    /// <summary>
    /// ROUND and SQUARE must stay the first two members, because GetPegPrefabType casts a random 0
    /// or 1 to this enum. FillFromLevel compares level cell types with the int value of
    /// FORCE_FIELD, so these values act as stored numbers.
    /// </summary>
    public enum TypeOfPegs
    {
        ROUND,
        SQUARE,
        SPINNING,
        SLOW,
        DEATH,
        SHRINK,
        FORCE_FIELD,
        /// <summary>
        /// Follows the last real type, so its value equals the number of peg types (7).
        /// </summary>
        NUM_TYPES
    }

    /// <summary>
    /// These prefabs are used only when rebuilding from a SaveState. Freshly spawned rows draw
    /// round and square pegs from the ScriptableAccessor pools instead.
    /// </summary>
    [SerializeField] private GameObject m_prefabSpinningPeg;
    [SerializeField] private GameObject m_prefabSlowPeg;
    [SerializeField] private GameObject m_prefabDeathPeg;
    [SerializeField] private GameObject m_prefabShrinkPeg;
    [SerializeField] private GameObject m_prefabForcefield;
    [SerializeField] private Transform  m_pegContainer;
    /// <summary>
    /// Number of rows spawned at a fresh start, as grid rows 0 to m_startPegRows - 1.
    /// </summary>
    [SerializeField] private int        m_startPegRows;
    /// <summary>
    /// Rounds of no-budge left. The NO_BUDGE power-up sets it and each endless StartNextRound uses
    /// one up. While it is above zero, pegs do not rise and no row spawns.
    /// </summary>
    [SerializeField] private int        m_CurrentBudgeRound;
    /// <summary>
    /// True only for an endless round in which a no-budge charge was used.
    /// </summary>
    private bool                        m_NoBudgeActive = false;

    /// <summary>
    /// A peg stays listed until PegKilled removes it, so the list can hold pegs already flagged as
    /// awaiting death. AllKillablePegsDead and GenerateSaveState filter those out.
    /// </summary>
    private List<Peg>       m_pegs;
    private List<Forcefield> m_forcefield;

    /// <summary>
    /// Flips 0, 1, 0, 1 on every spawned row, and Reset puts it back to 0.
    /// </summary>
    private int             m_spawnPositionsIndex;

    /// <summary>
    /// Rows spawned since the last Reset. GetRowIndex exposes it.
    /// </summary>
    private int             m_rowIndex;
    
    private bool            m_isGameOver;
    
    private System.Random   m_random;
    
    /// <summary>
    /// Column indices 0 to pegsInRow - 1, shuffled before each row. A row's pegs take the first N
    /// entries, so no two pegs in one row share a column.
    /// </summary>
    private List<int>       m_spawnPositionsOrder;

    /// <summary>
    /// Epoch milliseconds of the last shown interstitial, or of Awake before any has been shown.
    /// </summary>
    private long            m_interstitialTimeStamp;
    /// <summary>
    /// Chooses which ad interval setting applies: the one since start or the one since the last ad.
    /// </summary>
    private bool            m_firstInterstitial         = true;

    protected override void Awake()
    {
        base.Awake();
        m_pegs                  = new List<Peg>();
        m_forcefield            = new List<Forcefield>();
        m_spawnPositionsOrder   = new List<int>();
        m_random                = new System.Random();

        // For example, pegsInRow = 9 gives the column list 0..8.
        for (int i = 0; i < MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.pegsInRow; ++i)
        {
            m_spawnPositionsOrder.Add(i);
        }
        
        m_interstitialTimeStamp = Date.GetEpochTimeMills();
    }

    protected override void AddEventHandlers()
    {
        base.AddEventHandlers();
        GameEvents.PowerUpSelected += HandlePowerUpSelected;
        GameEvents.ChallengeGameOver += HandleChallengeGameOver;
        GameEvents.EndlessGameOver += HandleEndlessGameOver;
    }
    
    protected override void RemoveEventHandlers()
    {
        base.RemoveEventHandlers();
        GameEvents.PowerUpSelected -= HandlePowerUpSelected;
        GameEvents.ChallengeGameOver -= HandleChallengeGameOver;
        GameEvents.EndlessGameOver -= HandleEndlessGameOver;
    }

    public bool IsGameOver()
    {
        return m_isGameOver;
    }

    /// <summary>
    /// Only NO_BUDGE is handled here. Its count is set to the configured value rather than added,
    /// so picking it twice does not stack.
    /// </summary>
    public void HandlePowerUpSelected(GameManager.PowerUpType powerUp)
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        switch(powerUp)
        {
            case GameManager.PowerUpType.NO_BUDGE:
                m_CurrentBudgeRound = gameSettings.basketSettings.noBudge;
                MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.P_NOBUDGE_EQUIPPED, AudioManager.CHANNEL_SFX);
                break;
        }
    }

    /// <summary>
    /// A saved state takes priority. Otherwise the tutorial flag chooses between the normal layout
    /// and the first-time layout. In challenge mode, levels up to 1 may show the challenge
    /// tutorial, and higher levels may show a peg tutorial.
    /// </summary>
    public void Initialise(SaveState saveState)
    {
        if (saveState != null)
        {
            LoadFromSaveGame(saveState);
        }
        else
        {
            if (MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete())
            {
                CreateInitalPegs();
            }
            else
            {
                CreateInitalPegsForFTUE();
            }
        }
        
        if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
        {
            if (MonoSingleton<LevelManager>.Instance.GetCurrentLevel() <= 1)
            {
                PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
                // Here the tutorial shows only at level 1, since the level is both at most 1 and
                // at least 1, and only when the seen flag equals 1.
                if (gameSettings.isChallengeMainGameMode)
                {
                    bool playedPreviously       = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() >= 1;
                    bool challengeFTUEShowed     = MonoSingleton<SaveHelpers>.Instance.GetHasSeenChallengeFTUE() == 1;
                    if (playedPreviously && challengeFTUEShowed)
                    {
                        MonoSingleton<FTUEManager>.Instance.CreateChallengeFTUE();
                    }
                }
                else
                {
                    // Here the tutorial shows at level 0 if it has not been seen, or at level 1 if
                    // it has. In both cases the general tutorial must be complete.
                    bool notPlayedBefore        = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() == 0;
                    bool notHasSeenChallenge    = MonoSingleton<SaveHelpers>.Instance.GetHasSeenChallengeFTUE() == 0;

                    bool playedBefore           = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() == 1;
                    bool hasSeenChallenge       = MonoSingleton<SaveHelpers>.Instance.GetHasSeenChallengeFTUE() == 1;

                    bool firstTime              = notPlayedBefore && notHasSeenChallenge;
                    bool notFirstTime           = playedBefore    && hasSeenChallenge;
                    if (firstTime || notFirstTime) // must be first time winning
                    {
                        if (MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete())
                        {
                            MonoSingleton<FTUEManager>.Instance.CreateChallengeFTUE();
                        }
                    }
                }
            }
            else
            {
                CheckPegFTUE();
            }
        }
    }

    /// <summary>
    /// Shows at most one tutorial. It picks the first special peg in m_pegs order whose tutorial is
    /// unseen. If none qualifies, it shows the force-field tutorial when at least one force field
    /// exists and that tutorial is unseen.
    /// </summary>
    void CheckPegFTUE()
    {
        foreach (Peg peg in m_pegs)
        {
            TypeOfPegs type         = peg.GetPegType();
            bool       hasFTUE      = MonoSingleton<SaveHelpers>.Instance.GetHasSeenPegFTUE(type);
            bool       skip         = type == TypeOfPegs.ROUND || type == TypeOfPegs.SQUARE;
            if (hasFTUE == false && !skip)
            {
                MonoSingleton<FTUEManager>.Instance.CreatePegFTUE(type);
                return;
            }
        }

        foreach (Forcefield forcefield in m_forcefield)
        {
            TypeOfPegs type         = TypeOfPegs.FORCE_FIELD;
            bool       hasFTUE      = MonoSingleton<SaveHelpers>.Instance.GetHasSeenPegFTUE(type);
            bool       skip         = type == TypeOfPegs.ROUND || type == TypeOfPegs.SQUARE;
            if (hasFTUE == false && !skip)
            {
                MonoSingleton<FTUEManager>.Instance.CreatePegFTUE(type);
                return;
            }
        }
    }

    /// <summary>
    /// Clears the game-over flag first, then removes the pegs nearest the death line.
    /// </summary>
    public void ContinueFromGameOver()
    {
        SetGameOver(false);
        ClearPegsForGameOverContinue();
    }

    /// <summary>
    /// Same random rows as CreateInitalPegs, plus one extra round or square peg at the tutorial
    /// cell if no spawned peg landed there.
    /// </summary>
    void CreateInitalPegsForFTUE()
    {
        for (int iRow = 0; iRow < m_startPegRows; iRow++)
        {
            SpawnRow(iRow);
        }

        // special: one peg special at this position
        bool tutPegCellEmpty = true;
        // The loop only records whether any peg already sits in the tutorial cell.
        foreach (Peg peg in m_pegs)
        {
            if (peg.GetPosX() == TUT_PEG_POS_X && peg.GetPosY() == TUT_PEG_POS_Y)
            {
                if (tutPegCellEmpty)
                {
                    tutPegCellEmpty = false;
                }
            }
        }

        if (tutPegCellEmpty)
        {
            CreatePeg(
                MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(TUT_PEG_POS_X, TUT_PEG_POS_Y), 
                TUT_PEG_POS_X, 
                TUT_PEG_POS_Y);
        }

        MonoSingleton<GameManager>.Instance.NextRoundStarted();
    }

    void CreateInitalPegs()
    {
        for (int iRow = 0; iRow < m_startPegRows; iRow++)
        {
            SpawnRow(iRow);
        }

        MonoSingleton<GameManager>.Instance.NextRoundStarted();
    }

    /// <summary>
    /// Zeroes the row counters and the shared spinner count, then destroys every peg and force
    /// field object and empties both lists.
    /// </summary>
    public void Reset()
    {
        m_rowIndex              = 0;
        m_spawnPositionsIndex   = 0;

        //peg reset needs to be static due to all spinning pegs being in the same thread
        PegSpinner.Reset();

        ClearAllPegs();
        ClearAllForcefields();
    }

    void ClearAllForcefields()
    {
        if (m_forcefield != null)
        {
            foreach (Forcefield forcefield in m_forcefield)
            {
                Destroy(forcefield.gameObject);
            }

            m_forcefield.Clear();
        }
    }

    void ClearAllPegs()
    {
        if (m_pegs != null)
        {
            foreach (Peg peg in m_pegs)
            {
                Destroy(peg.gameObject);
            }

            m_pegs.Clear();
        }
    }
    
    /// <summary>
    /// Collects pegs with two or fewer... correction: collects pegs with at most one row left below
    /// the death height. They are removed in a second loop because removing from m_pegs inside its
    /// own foreach would throw. Endless mode then starts the next round at once; challenge mode
    /// only re-enables the cannon.
    /// </summary>
    void ClearPegsForGameOverContinue()
    {
        List<Peg> pegsToRemove = new List<Peg>();

        if (m_pegs != null)
        {
            foreach (Peg peg in m_pegs)
            {
                if (peg.GetRowsBelowDeathHeight() <= 1)
                {
                    pegsToRemove.Add(peg);
                }
            }
        }

        foreach (Peg peg in pegsToRemove)
        {
            Destroy(peg.gameObject);
            m_pegs.Remove(peg);
        }
        
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
        if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
            MonoSingleton<GameManager>.Instance.NextRoundStarted();
    }
    

    /// <summary>
    /// Requires GetPegsToSpawn to return no more than pegsInRow. For example, with 5 columns
    /// shuffled to [3,0,4,1,2] and N = 2, pegs go to columns 3 and 0 of the given row.
    /// </summary>
    void SpawnRow(int row)
    {
        m_spawnPositionsOrder.Shuffle();

        int pegsToSpawn = GetPegsToSpawn();
        
        for(int iPeg = 0; iPeg < pegsToSpawn; ++iPeg)
        {
            CreatePeg(GetSpawnPos(iPeg,row), m_spawnPositionsOrder[iPeg], row);
        }

        m_spawnPositionsIndex++;
        
        if (m_spawnPositionsIndex > 1)
        {
            m_spawnPositionsIndex = 0;
        }

        m_rowIndex++;
    }

    public int GetRowIndex()
    {
        return m_rowIndex;
    }

    /// <summary>
    /// True when no listed peg is both killable and not yet awaiting death. An empty list gives
    /// true.
    /// </summary>
    private bool AllKillablePegsDead()
    {
        bool isNowClear = true;
        
        foreach (var peg in m_pegs)
        {
            if (peg.IsKillable() && !peg.GetIsAwaitingDeath())
            {
                isNowClear = false;
            }
        }
        
        return isNowClear;
    }

    public void SetGameOver(bool newGameOver)
    {
        m_isGameOver = newGameOver;
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time, so a timeScale of 0 holds it, and then signals that the
    /// next round has started.
    /// </summary>
    IEnumerator DelayToSave()
    {
        yield return new WaitForSeconds(0.1f);
        MonoSingleton<GameManager>.Instance.NextRoundStarted();
    }

    public bool IsNoBudgeActive()
    {
        return m_NoBudgeActive;
    }

    /// <summary>
    /// Challenge mode: if a peg reached the game-over zone while killable pegs remain, the round is
    /// a loss. Otherwise the cannon is locked if no killable pegs remain (PegKilled reports that
    /// win) and pegs rise. Endless mode: a no-budge charge freezes the grid for the round.
    /// Otherwise it checks for game over, then schedules a new row.
    /// </summary>
    public void StartNextRound()
    {
        if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
        {
            if (m_isGameOver == false)
            {
                //game over overrules the win
                bool pegsGameOver = AnyPegsInGameOver();
                bool pegsAllDead = AllKillablePegsDead();
                
                if (pegsGameOver && !pegsAllDead)
                {
                    m_isGameOver = true;
                    MonoSingleton<GameManager>.Instance.GameOverChallengeMode(false);
                    return;
                }

                CheckNearDeath();

                if (AllKillablePegsDead())
                {
                    MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
                }
                else
                {
                    MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
                }

                if (m_isGameOver == false)
                {
                    MoveAllPegsUp(false);
                    StartCoroutine(DelayToSave());
                }
            }
        }
        else if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            if (m_CurrentBudgeRound > 0)
            {
                --m_CurrentBudgeRound;
                m_NoBudgeActive = true;
                SendBudgeToPegs();
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.P_NOBUDGE_PEGJAMMED, AudioManager.CHANNEL_SFX);
                MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
            }
            else
            {
                m_NoBudgeActive = false;
                bool powerUpAlwaysOn = MonoSingleton<GameManager>.Instance.IsPowerUpAlwaysOn() && MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS;
                if (powerUpAlwaysOn && MonoSingleton<GameManager>.Instance.CanShowPowerUpButton())
                {
                    GameEvents.SendPowerUpWonEvent();
                }
                //game over overrules the win
                if (AnyPegsInGameOver())
                {
                    m_isGameOver = true;
                    MonoSingleton<GameManager>.Instance.GameOver();
                }
                else
                {
                    MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
                    if(m_NoBudgeActive == false)
                    {
                        // The row spawns 0.1 seconds later, after MoveAllPegsUp below has already
                        // run. So the new row at grid row 0 is not lifted in the round it appears.
                        StartCoroutine(DelayToSpawnNextLevelRow());
                    }

                    CheckIfNeedToShowInterstitital();
                    if (m_NoBudgeActive == false)
                    {
                         MoveAllPegsUp(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Attempts an ad once the elapsed time exceeds the interval. For example, with a 60000 ms
    /// interval and a round ending 75000 ms after the timestamp, 75000 &gt; 60000, so it tries. If
    /// the ad does not show, the timestamp is kept and the next round tries again.
    /// </summary>
    void CheckIfNeedToShowInterstitital()
    {
        PlinkoServerObject.PlinkoGameSettings   gameSettings    = PlinkoGameSettingsManager.Instance.GetGameSettings();
        PlinkoServerObject.GameSettings.AdSettings adSettings   = gameSettings.adSettings;
        
        long    refTimestamp    = m_firstInterstitial ? adSettings.timeSinceStartEndlessRoundInterstitial : adSettings.timeSinceLastEndlessRoundInterstitial;
        long    currentTimeMs   = Date.GetEpochTimeMills();
        long    elapsedTimeMs   = currentTimeMs - m_interstitialTimeStamp;

        const string adSource   = "endless_round";
        if (elapsedTimeMs > refTimestamp)
        {
            // The callback undoes the pause set below by restoring timeScale to 1 and re-enabling
            // the cannon.
            if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial(adSource, delegate {
                    Time.timeScale = 1.0f;
                    MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
                })
            ) {
                m_firstInterstitial = false;
                m_interstitialTimeStamp = Date.GetEpochTimeMills();
                MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeEndless(m_interstitialTimeStamp);
                // Freezes gameplay and the cannon while the ad is up. This also holds the
                // 0.1-second spawn delay.
                Time.timeScale = 0.0f;
                MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
            }
        }
    }

    void StartGameOverSequence()
    {
        foreach (Peg peg in m_pegs)
        {
            peg.StartGameOverFall();
        }
    }

    /// <summary>
    /// Only a challenge loss makes the pegs fall. A win leaves them in place.
    /// </summary>
    void HandleChallengeGameOver(bool win)
    {
        if (win == false)
        {
            StartGameOverSequence();
        }
    }
    
    void HandleEndlessGameOver()
    {
        StartGameOverSequence();
    }

    /// <summary>
    /// Stops at the first peg that reports it is in the game-over zone.
    /// </summary>
    public bool AnyPegsInGameOver()
    {
        foreach (Peg peg in m_pegs)
        {
            if (peg.GetInGameOver())
            {
                return true;
            }
        }

        return false;
    }

    IEnumerator DelayToSpawnNextLevelRow()
    {
        yield return new WaitForSeconds(0.1f);
        
        SpawnRow(0);
        
        MonoSingleton<GameManager>.Instance.NextRoundStarted();
    }

    /// <summary>
    /// The per-row peg count comes from the server game settings.
    /// </summary>
    int GetPegsToSpawn()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        return gameSettings.pegSpawnSettings.GetPegsToSpawn();
    }

    /// <summary>
    /// index selects a column from this row's shuffled order, and y is the grid row.
    /// </summary>
    Vector3 GetSpawnPos(int index, int y)
    {
        int xValue = m_spawnPositionsOrder[index];
        return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(xValue, y);
    }

    
    /// <summary>
    /// Peg value depends on the current round number, through the server spawn settings.
    /// </summary>
    int GetPegValue()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        return gameSettings.pegSpawnSettings.GetPegValue(MonoSingleton<GameManager>.Instance.GetRoundNumber());
    }

    /// <summary>
    /// Next(0, 2) returns 0 or 1, so the result is ROUND or SQUARE. The chosen type is passed out
    /// so the peg can be initialised with it.
    /// </summary>
    GameObject GetPegPrefabType(out TypeOfPegs typeOfPegToSpawn)
    {
        typeOfPegToSpawn = (TypeOfPegs)m_random.Next(0, 2);

        switch (typeOfPegToSpawn)
        {
            case TypeOfPegs.ROUND:
                return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetRandomStandardRoundPeg();
                
            case TypeOfPegs.SQUARE:
                return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetRandomStandardSquarePeg();
                
            default:
                Debugger.Error("Unable to get Prefab peg type for type: " + typeOfPegToSpawn.ToString());
                return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetRandomStandardRoundPeg();
        }
    }
    
    /// <summary>
    /// Round and square pegs get a random prefab from their pools, while special types map to their
    /// serialized prefab. A type with no case logs an error and falls back to a round peg.
    /// </summary>
    GameObject GetPegPrefabType(Peg.SaveState pegState)
    {
        switch (pegState.m_pegType)
        {
            case TypeOfPegs.SPINNING:
                return m_prefabSpinningPeg;
            case TypeOfPegs.ROUND:
                return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetRandomStandardRoundPeg();
            case TypeOfPegs.SQUARE:
                return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetRandomStandardSquarePeg();
            case TypeOfPegs.SLOW:
                return m_prefabSlowPeg;
            case TypeOfPegs.DEATH:
                return m_prefabDeathPeg;
            case TypeOfPegs.SHRINK:
                return m_prefabShrinkPeg;
            case TypeOfPegs.FORCE_FIELD:
                return m_prefabForcefield;
        }

        Debugger.Error("Unable to get Prefab peg type for type: " + pegState.m_pegType.ToString());
        return MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetRandomStandardRoundPeg();
    }

    /// <summary>
    /// Parenting with worldPositionStays false happens before the world position is set, so the
    /// given position is the final one. The peg is initialised with this spawner as its delegate
    /// and its randomly chosen type.
    /// </summary>
    void CreatePeg(Vector3 positon, int posX, int posY)
    {
        TypeOfPegs pegType;
        var peg = Instantiate(GetPegPrefabType(out pegType));
        peg.transform.SetParent(m_pegContainer, false);
        peg.transform.position = positon;
        Peg pegB = peg.GetComponent<Peg>();
        int value = GetPegValue();
        if (pegB != null)
        {
            pegB.Initialse(value, 0, posX, posY, this, 0f, 0, pegType);
        }

        m_pegs.Add(pegB);
    }

    /// <summary>
    /// Position comes from the saved column and height. A peg joins m_pegs only if its prefab
    /// carries a Peg component.
    /// </summary>
    void CreatePegFromLoad(Peg.SaveState pegSaveState)
    {
        var peg = Instantiate(GetPegPrefabType(pegSaveState));
        peg.transform.SetParent(m_pegContainer, false);

        Vector3 position = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(pegSaveState.m_pegX, pegSaveState.m_pegHeight);
        
        peg.transform.position = position;
        Peg loadedPeg = peg.GetComponent<Peg>();
        if (loadedPeg != null)
        {
            loadedPeg.Initialse(pegSaveState, this);
            m_pegs.Add(loadedPeg);
        }
    }

    /// <summary>
    /// Mirrors CreatePegFromLoad, but always uses the force-field prefab and adds to m_forcefield.
    /// </summary>
    void CreateForceFieldFromLoad(Forcefield.SaveState forceFieldSaveState)
    {
        var forceField = Instantiate(m_prefabForcefield);
        forceField.transform.SetParent(m_pegContainer, false);
        
        Vector3 position = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(forceFieldSaveState.m_pegX, forceFieldSaveState.m_pegHeight);
        
        forceField.transform.position = position;
        Forcefield loadedForcefield = forceField.GetComponent<Forcefield>();
        if (loadedForcefield != null)
        {
            loadedForcefield.Initialise(forceFieldSaveState);
            m_forcefield.Add(loadedForcefield);
        }
    }

    /// <summary>
    /// Pegs are released from force fields before moving and re-captured after. Without the
    /// release, a peg that moved out of a field would keep its collision turned off.
    /// </summary>
    void MoveAllPegsUp(bool instant)
    {
        ClearPegsInForceFields();
        
        if(instant == false)
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.INGAME_PEGS_ADVANCE, AudioManager.CHANNEL_SFX);
        
        foreach (var peg in m_pegs)
        {
            peg.MoveUp(instant);
        }

        MoveForcefields();
        
        CheckPegsInForceFields();
    }

    void MoveForcefields()
    {
        foreach (var forcefield in m_forcefield)
        {
            forcefield.Shift();
        }
    }

    /// <summary>
    /// Each field captures at most one peg, the first in m_pegs order that shares its grid cell,
    /// and turns that peg's collision off.
    /// </summary>
    void CheckPegsInForceFields()
    {
        for (int i = 0; i < m_forcefield.Count; i++)
        {
            for (int j = 0; j < m_pegs.Count; j++)
            {
                if(m_forcefield[i].GetGridPosX() == m_pegs[j].GetPosX() && m_forcefield[i].GetGridPosY() == m_pegs[j].GetPosY())
                {
                    if(m_forcefield[i].PegInside() == false)
                    {
                        m_forcefield[i].SetPegInside(m_pegs[j]);
                        m_pegs[j].EnableColision(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses Unity's bool conversion on the captured peg, so a destroyed peg counts as absent.
    /// </summary>
    void ClearPegsInForceFields()
    {
        for (int i = 0; i < m_forcefield.Count; i++)
        {
            if(m_forcefield[i].PegInside() == true)
            {
                Peg peg = m_forcefield[i].GetPegInside();
                if (peg)
                {
                    peg.EnableColision(true);
                    m_forcefield[i].SetPegInside(null);
                }
            }
        }
    }

    void CheckNearDeath()
    {
        foreach (var peg in m_pegs)
        {
            peg.CheckForNearDeath();
        }
    }

    private void SendBudgeToPegs()
    {
        foreach (var peg in m_pegs)
        {
            peg.NoBudge();
        }
    }

    void MoveAllPegsDown()
    {
        foreach (var peg in m_pegs)
        {
            peg.MoveDown();
        }
    }

    public int GetNumberOfPegs()
    {
        return m_pegs != null ? m_pegs.Count : 0;
    }

    public int GetTotalValueOfAllPegs()
    {
        int totalValue = 0;
        foreach (var peg in m_pegs)
        {
            totalValue += peg.GetValue();
        }

        return totalValue;
    }
    
    public void PegDeathAnimationFinished(Peg peg)
    {
        Destroy(peg.gameObject);
    }
    
    /// <summary>
    /// In challenge mode, killing the last killable peg wins. m_isGameOver is set first so later
    /// kills or StartNextRound do not report the result again.
    /// </summary>
    public void PegKilled(Peg peg)
    {
        m_pegs.Remove(peg);
        
        if (m_isGameOver == false &&
            MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE &&
            AllKillablePegsDead())
        {
            m_isGameOver = true;
            MonoSingleton<GameManager>.Instance.GameOverChallengeMode(true);
        }
    }
    
    /// <summary>
    /// Pegs already dying are not saved; force fields are written into their own list.
    /// </summary>
    public SaveState GenerateSaveState()
    {
        List<Peg.SaveState> saveStates = new List<Peg.SaveState>();
        List<Forcefield.SaveState> forceFieldStates = new List<Forcefield.SaveState>();
        
        foreach (Peg peg in m_pegs)
        {
            if(!peg.GetIsAwaitingDeath())
                saveStates.Add(peg.GetSaveState());
        }

        foreach (Forcefield forcefield in m_forcefield)
        {
            forceFieldStates.Add(forcefield.GetPegSaveState());
        }

        return new SaveState()
        {
            pegSaveSaveList = saveStates,
            forceFieldSaveSaveList = forceFieldStates,
        };
    }

    /// <summary>
    /// Force fields are linked only after both lists are rebuilt, since capturing needs the pegs to
    /// exist.
    /// </summary>
    private void LoadFromSaveGame(SaveState saveState)
    {
        foreach (Peg.SaveState pegSaveState in saveState.pegSaveSaveList)
        {
            CreatePegFromLoad(pegSaveState);
        }

        foreach (Forcefield.SaveState forcefieldState in saveState.forceFieldSaveSaveList)
        {
            CreateForceFieldFromLoad(forcefieldState);
        }
        
        CheckPegsInForceFields();
    }

    [Serializable]
    public class SaveState
    {
        public List<Peg.SaveState> pegSaveSaveList;
        public List<Forcefield.SaveState> forceFieldSaveSaveList;

        /// <summary>
        /// Replaces both lists with new ones. A level with null cells yields two empty lists.
        /// </summary>
        public void FillFromLevel(PlinkoServerObject.Level level)
        {
            pegSaveSaveList = new List<Peg.SaveState>();
            forceFieldSaveSaveList = new List<Forcefield.SaveState>();

            if(level.cells != null)
                foreach(var cell in level.cells)
                {
                    // A force field cell builds a force field; every other cell type becomes a peg.
                    if (cell.cellType == (int)TypeOfPegs.FORCE_FIELD)
                    {
                        Forcefield.SaveState forcefieldState = new Forcefield.SaveState();
                        forcefieldState.FillFromLevelCell(cell);
                        forceFieldSaveSaveList.Add(forcefieldState);
                    }
                    else
                    {
                        Peg.SaveState pegState = new Peg.SaveState();
                        pegState.FillFromLevelCell(cell);
                        pegSaveSaveList.Add(pegState);
                    }
                }
        }

    }

}
