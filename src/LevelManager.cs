using System.Collections.Generic;
using Core.Utils;
using Evrario;
using PlinkoServerObject;
using UnityEngine;

public class LevelManager : MonoSingleton<LevelManager>, LevelServer.IDelegate
{
    /// <summary>
    /// The object that handles request to/from the server
    /// </summary>
    private LevelServer m_levelServer = null;

    /// <summary>
    /// The levels
    /// </summary>
    private List<PlinkoServerObject.Level> m_levels;

    /// <summary>
    /// The current Level
    /// </summary>
    private int m_currentLevel;

    protected override void Init()
    {
    }

    /// <summary>
    /// Fetch the current levels
    /// </summary>
    public void FetchLevels()
    {
        // Creating the list before the request keeps GetLevels and the success callback from
        // seeing null.
        m_levels = new List<PlinkoServerObject.Level>();
        m_levelServer = new LevelServer(this);
        m_levelServer.GetLevels();
    }

    /// <summary>
    /// Get the levels successfully
    /// </summary>
    /// <param name="objHandler"></param>
    public void GetLevelsSuccess(ResponseObjectHandler objHandler)
    {
        // Clears first so a repeated response replaces the list instead of appending duplicates.
        m_levels.Clear();
        string[] savingOrder = objHandler.GetOrder();
        for (int i = 0; i < savingOrder.Length; i++)
        {
            PlinkoServerObject.Level level = objHandler.GetHit<PlinkoServerObject.Level>(savingOrder[i]);
            m_levels.Add(level);
        }


        // Uses the Level type's own ordering, so list indexes follow that order rather than the
        // order the server sent.
        m_levels.Sort();
    }

    /// <summary>
    /// Failed to get the levels
    /// </summary>
    /// <param name="error"></param>
    public void GetLevelsFail(System.Collections.Hashtable error)
    {
    }

    /// <summary>
    /// Get the levels in this game
    /// </summary>
    /// <returns></returns>
    public List<PlinkoServerObject.Level> GetLevels()
    {
        return m_levels;
    }

    /// <summary>
    /// Get the level at this index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public PlinkoServerObject.Level GetLevelFromIndex(int index)
    {
        return m_levels[index];
    }

    /// <summary>
    /// Get the current level
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLevel()
    {
        return m_currentLevel;
    }
    /// <summary>
    /// Set the current level for the user
    /// </summary>
    /// <param name="level"></param>
    public void SetCurrentLevel(int level)
    {
        m_currentLevel = level;
    }

    /// <summary>
    /// Get the xp reward for the challenge level
    /// </summary>
    /// <returns></returns>
    public int AwardChallengeXP()
    {
        if(!HasCompletedLevelPreviously())
        {
            // Indexes with the current level directly, so it must be within the loaded list or
            // this throws.
            PlinkoServerObject.Level level = m_levels[m_currentLevel];
 
            return level.xpEarned;
        }
        return 0;
    }

    /// <summary>
    /// Get the xp reward for the endless mode level
    /// </summary>
    /// <returns></returns>
    public int AwardEndlessXP(int endlessLevel)
    {
        PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        // Rounds up, so any positive product gives at least 1 XP. Example: endless level 3 with
        // modifier 0.5 gives 1.5, awarded as 2.
        return Mathf.CeilToInt(endlessLevel * settings.xpSystemSettings.xpModifier);
    }

    public bool HasCompletedLevelPreviously()
    {
        //current level
        int highestLevel = MonoSingleton<SaveHelpers>.Instance.HighestChallengeLevel();
        int currentLevel = MonoSingleton<LevelManager>.Instance.GetCurrentLevel();

        //if the current level is less than the highest level, this has been completed
        if (currentLevel + 1 < highestLevel)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Are all levels complete
    /// </summary>
    /// <returns></returns>
    public bool AllLevelsComplete()
    {
        int currentLevelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevel();
        int lastLevelIndex = MonoSingleton<LevelManager>.Instance.GetLevels().Count - 1;

        // The last valid index is Count - 1, so reaching or passing it counts as all complete.
        // With 10 levels, index 9 returns true. With no levels loaded, the limit is -1 and any
        // index of 0 or more returns true.
        if (currentLevelIndex >= lastLevelIndex)
        {
            return true;
        }

        return false;
    }
}
