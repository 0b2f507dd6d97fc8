/*
 * One cell of the level-select list. Init stores the index and the press callback, labels the cell
 * with the level number plus one, and marks it unlocked or locked against highestLevel. Unlocked
 * cells play a completed, unlocked or unlocking animation, using the saved last-viewed index so
 * the unlocking animation plays once per level. Presses reach the callback only while the cell is
 * unlocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;

public class LevelSelectCell : MonoBehaviour
{
    [SerializeField]
    private Text m_levelNameText;
    [SerializeField]
    private GameObject m_lockedIcon;
    [SerializeField]
    private Animator m_anim;

    private int m_levelIndex;
    private bool m_locked;

    private Action<int> m_onPress;

    private const string ANIM_COMPLETED = "Completed";
    private const string ANIM_UNLOCKED = "Unlocked";
    private const string ANIM_LOCKED = "Locked";
    private const string ANIM_UNLOCKING = "Unlocking";

    public void OnButtonPress()
    {
        if (!m_locked && m_onPress != null)
        {
            m_onPress(m_levelIndex);
        }
    }

    public void Init(PlinkoServerObject.Level level, int index, int highestLevel, Action<int> OnPress)
    {
        m_onPress = OnPress;
        m_levelIndex = index;
        m_levelNameText.text = (level.levelNumber + 1).ToString();
        // Example: with highestLevel 5, indices 0 to 4 are unlocked and 5 upward are locked.
        if (m_levelIndex < highestLevel)
        {
            SetUnlocked(highestLevel);
        }
        else
        {
            SetLocked();
        }
    }

    private void SetLocked()
    {
        m_locked = true;
        m_lockedIcon.SetActive(true);
        m_anim.Play(ANIM_LOCKED);
    }
    
    private void SetUnlocked(int highestLevel)
    {
        int lastUnlockedViewed = MonoSingleton<SaveHelpers>.Instance.GetLastViewedLevelUnlock();
        // With highestLevel 5, indices 0 to 3 play Completed. Index 4 plays Unlocked if the saved
        // index is at least 4; otherwise it plays Unlocking and saves 4, so the next visit plays
        // Unlocked.
        if (m_levelIndex < highestLevel - 1)
        {
            m_anim.Play(ANIM_COMPLETED);
        }
        else if (m_levelIndex <= lastUnlockedViewed)
        {
            m_anim.Play(ANIM_UNLOCKED);
        }
        else
        {
            m_anim.Play(ANIM_UNLOCKING);
            MonoSingleton<SaveHelpers>.Instance.SetLastViewedLevelUnlock(m_levelIndex);
        }
        m_locked = false;
        m_lockedIcon.SetActive(false);
    }

    public bool IsLocked()
    {
        return m_locked;
    }
}
