/*
 * Tracks how many requests are outstanding and shows this spinner object while any are pending.
 * RequestSent shows the object and plays the ripple animation through whichever animator component
 * is present. It also restarts a timer, and Update uses that timer to mark the widget active once
 * the delay has passed. RequestReceived counts requests down and hides the spinner when the count
 * reaches zero. Clear and RemoveSpinner reset all of this state at once.
 */
using Core.Utils;
using UnityEngine;

namespace UI
{
  public class LoadingSpinnerWidget : BaseBehaviour
  {

    // IVars
    public const string PREFAB_NAME = "Prefabs/LoadingSpinnerWidget";
    [SerializeField] private float       m_delayShowBy = 0.2f;
    private const string ANIM_TICKRIPPLE = "TickRipple";
    private const string ANIM_STARTSTATE = "StartState";
    private UIAnimator m_uiAnimator;
    private TimeScaleIndependentAnimation m_independentScaleAnimation;
    private float                      m_timer;
    private int                        m_numRequests;
    private bool                       m_requestSent;
    private bool                       m_active;

    //-----------------------------------------------------------------

    public void SetDelay(float delay)
    {
      m_delayShowBy = delay;
    }

    //-----------------------------------------------------------------

    public float GetTimeActive()
    {
      return m_timer;
    }

    //-----------------------------------------------------------------

    protected override void Awake()
    {
      base.Awake();
      m_uiAnimator = GetComponent<UIAnimator>();
      m_independentScaleAnimation = GetComponent<TimeScaleIndependentAnimation>();
      // Starts hidden, so Update does not run until RequestSent activates the object.
      gameObject.SetActive(false);
    }

    //-----------------------------------------------------------------

    protected override void Update()
    {
      if (m_requestSent)
      {
        m_timer += Time.deltaTime;
        // The object is visible from RequestSent on, but IsActive turns true only here: with the
        // default 0.2, that happens on the first frame where the accumulated time exceeds 0.2
        // seconds.
        if (m_timer > m_delayShowBy)
        {
          m_requestSent = false;
          m_active = true;
        }
      }
    }

    //-----------------------------------------------------------------

    public void Clear()
    {
      m_numRequests = 0;
      RemoveSpinner(false);
    }

    //-----------------------------------------------------------------

    public void RequestSent(int numRequestsSent = 1)
    {
      m_numRequests += numRequestsSent;
      // Every new request restarts the delay, even if the spinner was already showing.
      m_timer = 0.0f;

      // A negative argument can leave the count at or below zero, and then nothing is shown.
      if (m_numRequests > 0)
      {
        gameObject.SetActive(true);
        if (m_uiAnimator != null)
        {
          m_uiAnimator.PlayAnimation(ANIM_TICKRIPPLE);
        }
        else if (m_independentScaleAnimation != null)
        {
          m_independentScaleAnimation.Play(ANIM_TICKRIPPLE, null);
        }
        m_requestSent = true;
      }
    }

    //-----------------------------------------------------------------

    public bool RequestReceived(bool forceNegativeValues = false)
    {
      // With forceNegativeValues the count can drop below zero: a count of 0 becomes -1, the
      // spinner is not removed, and false is returned.
      if (m_numRequests > 0 || forceNegativeValues)
      {
        m_numRequests--;
        if (m_numRequests == 0)
        {
          RemoveSpinner(false);
        }
      }

      return m_numRequests == 0;
    }

    //-----------------------------------------------------------------

    public void RemoveSpinner(bool fade = false)
    {
      // Discards every outstanding request, not just one.
      m_numRequests = 0;
      m_timer = 0.0f;
      m_requestSent = false;

      m_active = false;
      gameObject.SetActive(false);
    }

    //-----------------------------------------------------------------

    public bool IsActive()
    {
      return m_active;
    }
  }
}
