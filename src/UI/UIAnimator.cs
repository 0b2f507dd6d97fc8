using System;
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Plays a named state of the object's Animator and calls back when the state has played to its
    /// end (in game time). A new animation replaces the one playing, and its callback is dropped.
    /// </summary>
    public class UIAnimator : MonoBehaviour
    {
        private Animator m_animator;
        private Coroutine m_waitRoutine;

        public Animator GetAnimator()
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>() ?? gameObject.AddComponent<Animator>();
            }
            return m_animator;
        }

        public void PlayAnimation(string anim, Action onFinished = null, float startTime = 0f)
        {
            Animator animator = GetAnimator();
            animator.Play(anim, -1, startTime);
            if (m_waitRoutine != null)
            {
                StopCoroutine(m_waitRoutine);
                m_waitRoutine = null;
            }
            if (onFinished != null && gameObject.activeInHierarchy)
            {
                AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
                m_waitRoutine = StartCoroutine(WaitForEnd(state.length * (1f - startTime), onFinished));
            }
        }

        private IEnumerator WaitForEnd(float seconds, Action onFinished)
        {
            if (seconds > 0f)
            {
                yield return new WaitForSeconds(seconds);
            }
            m_waitRoutine = null;
            onFinished();
        }
    }
}
