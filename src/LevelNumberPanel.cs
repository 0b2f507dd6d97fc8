/*
 * Displays a round number, either at once or when the new-level animation calls its increment
 * event.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LevelNumberPanel : MonoBehaviour
{
    [SerializeField]
    private UIAnimator m_animator;
    [SerializeField]
    private Text m_roundNumber;

    private const string ANIM_START = "Start";
    private const string ANIM_NEWLEVEL = "NewLevel";
    private int m_toLevelNumber;

    public void SetLevelNumber(int levelNumber, bool animate)
    {
        // The target is stored first; with animation, the text changes only when the animation
        // calls AnimEventIncrementLevel, so the old number stays visible until then.
        m_toLevelNumber = levelNumber;

        if (animate)
        {
            m_animator.PlayAnimation(ANIM_NEWLEVEL);
        }
        else
        {
            AnimEventIncrementLevel();
        }
    }

    public void AnimEventIncrementLevel()
    {
        m_roundNumber.text = m_toLevelNumber.ToString();
    }
}
