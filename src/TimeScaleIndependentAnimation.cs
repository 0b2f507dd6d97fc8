/*
 * Drives an Animator state by hand: each Update sets the state's normalized time from an elapsed
 * time that advances by the base class's deltaTime, and a completion handler is called once the
 * state's length is reached.
 */
using UnityEngine;
using System.Collections;
using System;

public class TimeScaleIndependentAnimation : TimeScaleIndependentUpdate {
  #region Variables

  public bool m_playOnStart = false;
#endregion
  
  
  private Action m_currentCompletionHandler;
  
  private float m_elapsedTime = 0;
  private bool m_playing = false;
  private Animator m_animator;
  private float m_animationLength;
  private string m_animationName;
  private bool m_loop;
  
  public bool IsPlaying {
    get {
      return m_playing;
    }
  }
  
  public void Play(string animationName, Action completionHandler = null)
  {
    m_currentCompletionHandler = completionHandler;
    m_elapsedTime = 0;
    m_animationName = animationName;
    
    if (m_animator == null) {
      m_animator = GetComponent<Animator>();
    }
    
    // Starts the state at time 0. Its length and loop flag are read at the end of the frame, once
    // the Animator has switched to the state, and only then does Update start advancing it.
    m_animator.Play(m_animationName, -1, 0f);
    
    StartCoroutine(OneFrameDelayedAction());
  }
  
  private IEnumerator OneFrameDelayedAction ()
  {
    yield return new WaitForEndOfFrame();
    AnimatorStateInfo currentState = m_animator.GetCurrentAnimatorStateInfo(0);
    m_animationLength = currentState.length;
    m_loop = currentState.loop;
    m_playing = true;
  }
  
  protected override void Update ()
  {
    base.Update ();
    
    if (m_playing) {
      m_elapsedTime += deltaTime;
      
      // Normalized progress; for example, 0.5 s into a 2 s state gives 0.25.
      float progress = m_elapsedTime / m_animationLength;
      
      if (m_elapsedTime >= m_animationLength) {
        m_playing = false;
        m_elapsedTime = 0f;
        if (m_currentCompletionHandler != null) {
          m_currentCompletionHandler();
        }
        // A looping state restarts from 0 and calls the same handler again at the end of each
        // cycle.
        if (m_loop) {
          Play(m_animationName, m_currentCompletionHandler);
        }
      } else {
        m_animator.Play(m_animationName, -1, progress);
      }
    }
    
  }
}
